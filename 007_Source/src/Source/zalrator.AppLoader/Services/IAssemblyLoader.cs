/*
 * Loads assemblies by file path or by name, lists the loaded assemblies and supports unloading
 * them.
 */
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    public interface IAssemblyLoader
    {
        AssemblyName AssemblyName { get; }

        Assembly LoadFile(string assemblyPath);

        Assembly Load(AssemblyName assemblyName);

        Assembly[] GetAssemblies();

        void Unload();
    }
}

/*
 * Loads an assembly file. It uses LoadFrom when no assembly with the same full display name is
 * loaded yet. When such an assembly is already loaded, or LoadFrom fails, it falls back to
 * Assembly.LoadFile, which loads that exact file.
 */
using System;
using System.Linq;
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    public static class AssemblyLoadFileUtils
    {
        public static Assembly LoadFile(string assemblyFile)
        {
            Assembly assembly = null;
            try
            {
                var assemblyName = AssemblyName.GetAssemblyName(assemblyFile);
                var allAssemblies= AppDomain.CurrentDomain.GetAssemblies();
                var exist = allAssemblies.Any(e => e.GetName().ToString() == assemblyName.ToString());
                if (!exist)
                {
                    assembly = Assembly.LoadFrom(assemblyFile);
                    Message.WriteLine($"LoadFrom: {assembly.GetName()}", Message.MessageLevel.ShowMessage);
                }
            }
            catch { }

            if (assembly is null)
            {
                // Exceptions from this fallback are not caught and reach the caller.
                assembly = Assembly.LoadFile(assemblyFile);
                Message.WriteLine($"LoadFile: {assembly.GetName()}", Message.MessageLevel.ShowMessage);
            }
            return assembly;
        }
    }
}

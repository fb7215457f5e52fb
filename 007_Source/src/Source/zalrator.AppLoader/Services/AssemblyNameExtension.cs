using System.Reflection;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// AssemblyNameExtension
    /// </summary>
    public static class AssemblyNameExtension
    {
        /// <summary>
        /// The name inside the assembly file (the key of the CommandService), null if the file is no assembly
        /// </summary>
        public static string GetAssemblyInternalName(string path)
        {
            try
            {
                return AssemblyName.GetAssemblyName(path).Name;
            }
            catch
            {
                return null;
            }
        }
    }
}

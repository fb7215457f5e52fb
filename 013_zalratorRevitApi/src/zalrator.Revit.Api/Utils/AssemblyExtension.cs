/*
 * Derives an application name and version strings from an assembly's name and version attributes.
 * GetApp trims development, version and numeric suffixes from the simple name, while
 * GetSemanticVersion prefers the informational version when SemanticVersion parses it and
 * otherwise falls back to the three-part assembly version.
 */
using zalrator.Revit.Api.Services;
using System;
using System.Linq;
using System.Reflection;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// AssemblyExtension
    /// </summary>
    public static class AssemblyExtension
    {
        const string DevName = ".Dev.";
        
        #region GetApp

        /// <summary>
        /// GetApp
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetApp(this Assembly assembly)
        {
            return GetApp(assembly.GetName());
        }

        /// <summary>
        /// GetVersion
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetVersion(this Assembly assembly)
        {
            return GetVersion(assembly.GetName());
        }

        /// <summary>
        /// GetApp
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        public static string GetApp(this AssemblyName assemblyName)
        {
            string name = assemblyName.Name;

            // Everything from ".Dev." onward is dropped, so "Tool.Dev.Build" becomes "Tool".
            int indexOfDev = name.IndexOf(DevName);
            if (indexOfDev != -1)
                name = name.Substring(0, indexOfDev);

            // Removes a suffix matching the three-part assembly version, so "Tool.1.2.3" with
            // version 1.2.3 becomes "Tool".
            int index = name.IndexOf($".{GetVersion(assemblyName)}");
            if (index != -1)
                name = name.Substring(0, index);

            // A final all-digit segment is also removed, so "Tool.2021" becomes "Tool".
            if (int.TryParse(name.Split('.').Last(), out _))
                name = name.Substring(0, name.LastIndexOf('.'));

            return name;
        }

        /// <summary>
        /// GetVersion
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        public static string GetVersion(this AssemblyName assemblyName)
        {
            return assemblyName.Version.ToString(3);
        }

        #endregion

        /// <summary>
        /// GetSemanticVersion
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetSemanticVersion(this Assembly assembly)
        {
            try
            {
                // Any exception from reading or parsing is swallowed and the three-part version is
                // returned instead.
                if (SemanticVersion.TryParse(assembly.GetInformationalVersion(), out SemanticVersion semanticVersion))
                    return semanticVersion.ToString();
            }
            catch { }
            return GetVersion(assembly);
        }

        #region Private

        /// <summary>
        /// GetInformationalVersion
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        private static string GetInformationalVersion(this Assembly assembly)
        {
            try
            {
                // If the attribute is absent this returns null at once; the file-version lookup
                // runs only when this line throws.
                return assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            }
            catch { }

            try
            {
                // Uses the file's product version, reached only if reading the attribute threw.
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
            }
            catch { }

            // The last fallback is the full four-part assembly version.
            return assembly.GetName().Version.ToString();
        }
        #endregion
    }
}

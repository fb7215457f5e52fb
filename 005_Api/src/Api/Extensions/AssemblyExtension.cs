/*
 * Derives the app id and version strings from an assembly. GetApp cuts the assembly name at
 * ".Dev." and at "." followed by its three-part version, and GetSemanticVersion prefers the
 * informational version when VersionService.SemanticVersion can parse it, falling back to the
 * three-part assembly version.
 */
using System;
using System.Reflection;
using System.Runtime.Versioning;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// AssemblyExtension
    /// </summary>
    public static class AssemblyExtension
    {
        private const string DevKeyWord = ".Dev.";

        /// <summary>
        /// Get App Name
        /// </summary>
        /// <returns>App name</returns>
        public static string GetApp(this Assembly assembly)
        {
            return assembly.GetName().GetApp();
        }

        /// <summary>
        /// Get App Version
        /// </summary>
        /// <returns>App Version</returns>
        public static string GetVersion(this Assembly assembly)
        {
            return assembly.GetName().GetVersion();
        }

        /// <summary>
        /// Get App Name
        /// </summary>
        /// <returns>App name</returns>
        public static string GetApp(this AssemblyName assemblyName)
        {
            string result = assemblyName.Name;
            int dev = result.IndexOf(DevKeyWord);
            if (dev != -1)
            {
                result = result.Substring(0, dev);
            }
            int version = result.IndexOf("." + assemblyName.GetVersion());
            if (version != -1)
            {
                result = result.Substring(0, version);
            }
            return result;
        }

        /// <summary>
        /// Get App Version
        /// </summary>
        /// <returns>App Version</returns>
        public static string GetVersion(this AssemblyName assemblyName)
        {
            return assemblyName.Version.ToString(3);
        }

        /// <summary>
        /// Get App Version
        /// </summary>
        /// <returns>App Version</returns>
        public static string GetSemanticVersion(this Assembly assembly)
        {
            try
            {
                var informationalVersion = GetInformationalVersion(assembly);
                if (Services.VersionService.SemanticVersion.TryParse(informationalVersion, out var semanticVersion))
                {
                    return semanticVersion.ToString();
                }
            }
            catch
            {
                // Nothing
            }
            // Reached when parsing fails or throws.
            return assembly.GetVersion();
        }

        private static string GetInformationalVersion(this Assembly assembly)
        {
            try
            {
                return ((AssemblyInformationalVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyInformationalVersionAttribute)))?.InformationalVersion;
            }
            catch
            {
                // nothing to do
            }
            try
            {
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
            }
            catch
            {
                // nothing to do
            }
            // Last resort: the full four-part assembly version.
            return assembly.GetName().Version.ToString();
        }
    }
}

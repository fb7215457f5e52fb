/*
 * Builds URIs for resources compiled into an assembly, in the "/AssemblyName;component/path" form
 * that WPF resolves.
 */
using System;
using System.Reflection;
using System.Windows;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// ResourcesHelper
    /// </summary>
    public static class ResourcesHelper
    {
        /// <summary>
        /// GetAbsoluteUri
        /// </summary>
        public static Uri GetAbsoluteUri(string component)
        {
            return GetAbsoluteUri(component, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// GetAbsoluteUri
        /// </summary>
        public static Uri GetAbsoluteUri(string component, Assembly assembly)
        {
            try
            {
                // For component "Controls/PropertyGrid.Controls.xaml" in an assembly named Lib,
                // this gives "/Lib;component/Controls/PropertyGrid.Controls.xaml". If building
                // fails, the code falls back to the component string alone, and to null when that
                // also fails, as for a null component.
                return new Uri(ToComponent(component, assembly), UriKind.RelativeOrAbsolute);
            }
            catch { }
            try
            {
                return new Uri(component, UriKind.RelativeOrAbsolute);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// ToComponent
        /// </summary>
        public static string ToComponent(string component, Assembly assembly = null)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }
            string assemblyName = assembly.GetName().Name;
            return $"/{assemblyName};component/{component.TrimStart('/')}";
        }
    }
}

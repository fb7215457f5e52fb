using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Strings;

namespace zalrator.Revit.Api.UI
{
    /// <summary>
    /// Applies a style from a loaded style assembly.
    /// </summary>
    public static class StyleUtils
    {
        /// <summary>
        /// Sets the style of the element using the newest matching style assembly.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>true when a style was applied.</returns>
        public static bool SetStyle(this FrameworkElement element)
        {
            // Newest version is tried first, with name in descending order breaking ties between
            // equal versions.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetName().Name.StartsWith(LazyStringTable.GetString70()))
                .OrderByDescending(assembly => assembly.GetName().Version)
                .ThenByDescending(assembly => assembly.GetName().Name);

            foreach (var assembly in assemblies)
            {
                string typeNamespace = LazyStringTable.GetString7();
                string typeName = LazyStringTable.GetString8();
                var type = assembly.GetType(typeNamespace + LazyStringTable.GetString3() + typeName);
                if (type == null)
                    continue;

                // The target must be a static method taking a single FrameworkElement, because it
                // is invoked with a null instance.
                var method = type.GetMethod(LazyStringTable.GetString9(), new Type[] { typeof(FrameworkElement) });
                if (method == null)
                    continue;

                // Exceptions from the invoked method are swallowed, and the next assembly is
                // tried. Only a bool true result stops the loop.
                try
                {
                    var result = method.Invoke(null, new object[] { element });
                    if (result is bool applied && applied)
                        return applied;
                }
                catch
                {
                }
            }
            // No candidate applied a style; callers then apply their own fallback background.
            return false;
        }
    }
}

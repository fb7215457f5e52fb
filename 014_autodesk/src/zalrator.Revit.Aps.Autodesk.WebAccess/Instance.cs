using System;
using System.Linq;
using System.Reflection;
using Strings;

namespace zalrator.Revit.Aps
{
    /// <summary>
    /// The Autodesk sign-in service of the running Revit (SSONET of Autodesk.Revit.AdWebServicesBase), bound once at start-up.
    /// </summary>
    public static class Instance
    {
        private static object service;

        /// <summary>
        /// Binds the sign-in service of the running Revit, when Revit has one.
        /// </summary>
        public static void Initialize()
        {
            if (service != null)
                return;

            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetName().Name == StringTable.DecodeString6())
                .Select(assembly => assembly.GetTypes().FirstOrDefault(t => t.Name == StringTable.DecodeAltString5()))
                .FirstOrDefault(t => t != null);

            service = type?.GetMethod(StringTable.DecodeAltString13(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
        }
    }
}

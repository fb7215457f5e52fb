/*
 * Reports the Revit year as 2000 plus the major version of the first loaded assembly whose name
 * contains "RevitAPI", so major 24 yields 2024. With no such assembly it returns 2000, and the
 * lookup reruns on every read.
 */
using System;
using System.Linq;
using System.Reflection;

namespace zalrator.ElectricalUtils.Automation
{
    public static class RevitVersion
    {
        private const string AssemblyName = "RevitAPI";
        public static int VersionNumber => GetVersionNumber();
        private static int GetVersionNumber()
        {
            int year = 2000;
            var revitAPI = AppDomain.CurrentDomain.GetAssemblies().
                FirstOrDefault(e => e.GetName().Name.Contains(AssemblyName));
            if (revitAPI is Assembly)
                year += revitAPI.GetName().Version.Major;
            return year;
        }
    }
}

/*
 * Extension on the Revit application that shows a warning dialog when the running build is at or
 * below a given version within the same major number, and reports whether the dialog was shown.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class WarningVersionUtils
    {
        public static bool WarningVersionEquals(this Application application, string version, string message = null)
        {
            if (!Version.TryParse(application.VersionBuild, out Version buildVersion))
                return false;

            if (!Version.TryParse(version, out Version parameterVersion))
                return false;

            // If either version fails to parse, the method returns false. With a parsed build of
            // 24.1 and a version of "24.2", the majors match and 1 <= 2, so the dialog shows and
            // the method returns true; a version of "24.0" returns false.
            if (buildVersion.Major == parameterVersion.Major && buildVersion.Minor <= parameterVersion.Minor)
            {
                // The labels add 2000 to the major number, so a build of 24.1 shows as 2024.1 and
                // 2024.2.
                var parameterBuildVersionMin = $"{buildVersion.Major + 2000}.{buildVersion.Minor}";
                var parameterBuildVersionMax = $"{buildVersion.Major + 2000}.{buildVersion.Minor + 1}";

                var taskDialog = new TaskDialog("ZALRATOR WARNING")
                {
                    MainInstruction = $"Minimum supported build version is {parameterBuildVersionMin} and after {parameterBuildVersionMax}, may cause erros in seal.",
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                };
                if (!string.IsNullOrEmpty(message)) { taskDialog.MainContent = message; }
                taskDialog.Show();
                return true;
            }
            return false;
        }
    }
}

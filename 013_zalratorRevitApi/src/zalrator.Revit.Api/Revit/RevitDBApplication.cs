/*
 * Gives static access to the current Application and a ControlledApplication wrapping it, both
 * rebuilt on every property read.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;
using System.Reflection;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// RevitDBApplication
    /// </summary>
    public static class RevitDBApplication
    {
        /// <summary>
        /// Get the Application from the UIApplication
        /// </summary>
        public static Application Application => GetApplication();

        /// <summary>
        /// Get the ControlledApplication from the Controlled Application
        /// </summary>
        public static ControlledApplication ControlledApplication => GetControlledApplication();

        private static Application GetApplication()
        {
            // A fresh RibbonItemEventArgs is created only to read its UIApplication, from which
            // the database-level Application is taken.
            var application = new RibbonItemEventArgs();
            var uiapp = application.Application;

            return uiapp.Application;
        }

        private static ControlledApplication GetControlledApplication()
        {
            // Reads the Application property twice, creating new event args each time, then calls
            // a non-public constructor matched on its runtime type; it returns null if there is
            // none.
            return typeof(ControlledApplication).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic,
            null,
            new[] { Application.GetType() },
            null)?.Invoke(new[] { Application }) as ControlledApplication;
        }
    }
}

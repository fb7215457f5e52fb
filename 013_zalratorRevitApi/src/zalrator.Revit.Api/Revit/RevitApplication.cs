using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Reflection;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// RevitApplication
    /// </summary>
    public static class RevitApplication
    {
        /// <summary>
        /// Get the UIApplication from the current context
        /// </summary>
        public static UIApplication UIApplication => new RibbonItemEventArgs().Application;

        /// <summary>
        /// Get UIControlledApplication from UIApplication
        /// </summary>
        /// <returns></returns>
        public static UIControlledApplication UIControlledApplication => UIApplication.ToUIControlledApplication();

        /// <summary>
        /// Checks if UIApplication is the same query with InContext
        /// </summary>
        public static bool IsInContext => UIApplication.HasActiveAddInId();

        private static UIControlledApplication ToUIControlledApplication(this UIApplication b)
        {
            // Each call builds a new UIControlledApplication through a non-public constructor;
            // null when no constructor accepts this runtime type.
            return typeof(UIControlledApplication).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic,
            null,
            new[] { b.GetType() },
            null)?.Invoke(new[] { b }) as UIControlledApplication;
        }

        private static bool HasActiveAddInId(this UIApplication b)
        {
            // IsInContext reads this; each access builds a fresh RibbonItemEventArgs to obtain the
            // UIApplication.
            return b.ActiveAddInId != null;
        }
    }
}

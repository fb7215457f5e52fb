/*
 * Converts between UIControlledApplication and UIApplication by reflecting over non-public members
 * of UIControlledApplication, and yields null when the member looked for is absent.
 */
using Autodesk.Revit.UI;
using System.Linq;
using System.Reflection;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// UIControlledApplicationExtension
    /// </summary>
    public static class UIControlledApplicationExtension
    {
        /// <summary>
        /// Get UIApplication from ControlledApplication
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static UIApplication GetUIApplication(this UIControlledApplication application)
        {
            // Returns the value of the first non-public instance field whose declared type is
            // exactly UIApplication.
            return typeof(UIControlledApplication).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(b => b.FieldType == typeof(UIApplication))?.GetValue(application) as UIApplication;
        }

        /// <summary>
        /// Get ControlledApplication from UIApplication
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static UIControlledApplication GetControlledApplication(this UIApplication application)
        {
            // Builds a new UIControlledApplication through a non-public one-argument constructor
            // matched on the argument's runtime type, so each call gives a separate object.
            return typeof(UIControlledApplication).GetConstructor(
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                new[] { application.GetType() },
                null)?.Invoke(new[] { application }) as UIControlledApplication;
        }
    }
}

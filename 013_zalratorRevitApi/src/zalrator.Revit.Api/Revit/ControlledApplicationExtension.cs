/*
 * Converts between ControlledApplication and Application by reflecting into non-public members of
 * ControlledApplication, and returns null instead of throwing when the member it looks for is
 * missing.
 */
using Autodesk.Revit.ApplicationServices;
using System.Linq;
using System.Reflection;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// ControlledApplicationExtension
    /// </summary>
    public static class ControlledApplicationExtension
    {
        /// <summary>
        /// Get ApplicationServices from ControlledApplication
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static Application GetApplication(this ControlledApplication application)
        {
            // Reads the first non-public instance field whose declared type is exactly
            // Application; if there is no such field, the ?. yields null.
            return typeof(ControlledApplication).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(b => b.FieldType == typeof(Application))?.GetValue(application) as Application;
        }

        /// <summary>
        /// Get ControlledApplication from ApplicationServices
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static ControlledApplication GetControlledApplication(this Application application)
        {
            // Calls a non-public one-argument constructor matched on the argument's runtime type,
            // so each call returns a new wrapper; a null argument throws at GetType.
            return typeof(ControlledApplication).GetConstructor(
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                new[] { application.GetType() },
                null)?.Invoke(new[] { application }) as ControlledApplication;
        }
    }
}

/*
 * Detects a preview build by invoking a non-public static method of Application that is found by
 * reflection.
 */
using Strings;
using System.Reflection;
using RevitApp = Autodesk.Revit.ApplicationServices.Application;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// RevitApplicationPreview
    /// </summary>
    public static class RevitApplicationPreview
    {
        /// <summary>
        /// IsPreviewRelease
        /// </summary>
        /// <returns></returns>
        public static bool IsPreviewRelease()
        {
            var m = typeof(RevitApp).GetMethod(LazyStringTable.GetString45(), BindingFlags.NonPublic | BindingFlags.Static);
            // If the running version lacks the method, it counts as not a preview release.
            if (m == null) return false;
            return (bool)m.Invoke(null, null);
        }

        /// <summary>
        /// IsPreviewReleaseNotLoggedIn
        /// </summary>
        /// <returns></returns>
        public static bool IsPreviewReleaseNotLoggedIn()
        {
            // The login check runs first and short-circuits, so the reflection lookup happens only
            // when no user is logged in.
            return RevitApp.IsLoggedIn == false && IsPreviewRelease();
        }
    }
}

/*
 * Registers a fixed address with the shared controller when Revit starts and calls the
 * controller's Finish step at shutdown. App discovers this class as one of the applications it
 * forwards to.
 */
using Autodesk.Revit.UI;

namespace zalrator.SuperDimension
{
    /// <summary>
    /// AppApi
    /// </summary>
    public class AppApi : IExternalApplication
    {
        /// <summary>
        /// OnStartup
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            Api.Controller.UpdateUri("https://addin-author.example/SuperDimension");
            return Result.Succeeded;
        }
        /// <summary>
        /// OnShutdown
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            Api.Controller.Finish();
            return Result.Succeeded;
        }
    }
}

/*
 * Registers one document updater through a static builder at startup and disposes of the builder
 * at shutdown.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleUpdate;

namespace jalviNo.Revit
{
    public class AppUpdate : IExternalApplication
    {
        /// <summary>
        /// The builder is created when the class is first used and can only be replaced from inside
        /// this class; other code can read it through this property.
        /// </summary>
        public static RevitUpdaterBuilder RevitUpdaterBuilder { get; private set; } = new RevitUpdaterBuilder();
        public Result OnStartup(UIControlledApplication application)
        {
            RevitUpdaterBuilder
                .ConfigureUpdater<FamilyInstanceSubComponentConnectorUpdater>()
                .Initialize(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            RevitUpdaterBuilder?.Dispose();
            return Result.Succeeded;
        }
    }
}

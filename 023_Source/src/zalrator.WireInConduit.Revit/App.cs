/*
 * Serves as the Revit add-in entry point. Startup registers the three menus and then initializes
 * RevitTask; shutdown unregisters the same menus in the same order. Icon loads a bitmap through
 * BitmapExtension, using a name taken from StringTable.
 */
using Autodesk.Revit.UI;

using zalrator.Revit.Async;
using zalrator.Revit.UI;

using Resources;



namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// WireInConduit - Revit AddIn
    /// </summary>
    public class App : IExternalApplication
    {
        /// <inheritdoc/>
        public Result OnStartup(UIControlledApplication application)
        {
            AppMenu.OnStartup(application);
            AppMenuDebug.OnStartup(application);
            AppMenuOrder.OnStartup(application);
            RevitTask.Initialize();
            return Result.Succeeded;
        }
        /// <inheritdoc/>
        public Result OnShutdown(UIControlledApplication application)
        {
            AppMenu.OnShutdown(application);
            AppMenuDebug.OnShutdown(application);
            AppMenuOrder.OnShutdown(application);
            return Result.Succeeded;
        }
        /// <summary>
        /// Get Icon
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource Icon()
        {
            // The bitmap name comes from StringTable, so changing the icon means changing that
            // table entry rather than this method.
            return BitmapExtension.GetBitmapSource(StringTable.Text205());
        }
        /// <summary>
        /// TextResource
        /// </summary>
        public static class TextResource
        {
            public static string WiresColorTitle => "Wires Color";
        }
    }
}

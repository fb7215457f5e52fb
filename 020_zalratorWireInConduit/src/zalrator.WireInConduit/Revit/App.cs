/*
 * Revit add-in entry point. On startup it registers three menus and initializes the async
 * RevitTask helper, on shutdown it calls the same menus' shutdown in the same order, and it
 * exposes the embedded icon as a BitmapSource. Both methods return Succeeded without checking the
 * menu calls.
 */
using System.Windows.Media.Imaging;
using zalrator.Revit.UI.Drawing;

namespace zalrator.WireInConduit.Revit
{
    public class App : Autodesk.Revit.UI.IExternalApplication
    {
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            AppMenu.OnStartup(application);
            AppMenuDebug.OnStartup(application);
            AppMenuOrder.OnStartup(application);
            zalrator.Revit.Async.RevitTask.Initialize();
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            AppMenu.OnShutdown(application);
            AppMenuDebug.OnShutdown(application);
            AppMenuOrder.OnShutdown(application);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        public static BitmapSource Icon() => Properties.Resources.zalrator.GetBitmapSource();
    }
}

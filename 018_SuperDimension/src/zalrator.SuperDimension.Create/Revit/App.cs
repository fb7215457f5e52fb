/*
 * Registers the add-in with Revit. On startup it creates a ribbon panel with one large push button
 * that runs the dimension command, initializes the async task helper, and starts a document
 * watcher whose change event re-initializes the main view model. On shutdown it removes the panel
 * and disposes the watcher.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleIdling;
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;

namespace zalrator.SuperDimension.Revit
{
    public class App : IExternalApplication
    {
        static RibbonPanel ribbonPanel;

        static IdlingDocumentService documentService;

        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("Lumenfield", "SuperDimension");

            var buttonCreateDimension = ribbonPanel.CreatePushButton<Commands.CommandSuperDimension>("Super\rDimension")
                .SetLargeImage(Properties.Resources.Icon.GetBitmapSource());

            zalrator.Revit.Async.RevitTask.Initialize();

            documentService = new IdlingDocumentService(application);
            documentService.DocumentChanged += (s, e) =>
            {
                ViewModels.MainViewModel.ViewModel.Initialize();
            };

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();

            documentService.Dispose();
            return Result.Succeeded;
        }
    }
}

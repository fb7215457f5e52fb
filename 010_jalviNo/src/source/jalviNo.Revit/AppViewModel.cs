/*
 * Creates an idling-based document service at startup and closes the EasyConduit view model each
 * time that service raises DocumentChanged. At shutdown it disposes of the service and closes the
 * view model once more.
 */
using Autodesk.Revit.UI;
using jalviNo.ViewModels;
using zalrator.Revit.ExtensibleIdling;

namespace jalviNo.Revit
{
    public class AppViewModel : IExternalApplication
    {
        static IdlingDocumentService documentService;

        public Result OnStartup(UIControlledApplication application)
        {
            documentService = new IdlingDocumentService(application);
            documentService.DocumentChanged += (s, e) =>
            {
                // The shared static view model is closed rather than updated, so its window has to
                // be reopened after the document changes.
                EasyConduitViewModel.ViewModel.Close();
            };

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            documentService?.Dispose();
            EasyConduitViewModel.ViewModel.Close();
            return Result.Succeeded;
        }
    }
}

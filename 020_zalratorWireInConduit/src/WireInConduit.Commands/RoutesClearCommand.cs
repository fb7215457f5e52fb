/*
 * Clears the route markings through RoutesService inside one manual transaction, then asks the
 * same service to show the red and green routes for the document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class RoutesClearCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            var selection = uidoc.Selection;

            RoutesService routesService = new RoutesService();

            using (Transaction transaction = new Transaction(document))
            {
                // The transaction name is what appears in Revit's undo list. If Clear throws
                // before Commit, disposing the started transaction rolls its changes back.
                transaction.Start("Green");

                routesService.Clear(document);

                transaction.Commit();
            }

            // This runs after Commit, outside the transaction block.
            routesService.ShowRedAndGreen(document);


            return Result.Succeeded;
        }
    }
}

/*
 * Shows the document's red and green routes through RoutesService and always reports success. It
 * opens no transaction and does not read the selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class RoutesCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var document = commandData.Application.ActiveUIDocument.Document;

            var routesService = new RoutesService();
            routesService.ShowRedAndGreen(document);

            return Result.Succeeded;
        }
    }
}

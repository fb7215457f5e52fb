/*
 * Dimensions each selected element whose location is a straight line in the active view. The
 * selection is filtered to elements whose LocationCurve holds a Line, and DimensionService creates
 * one dimension per element inside a single transaction. A failed element is logged to the console
 * and skipped; an empty selection still starts and commits a transaction that changes nothing.
 */
namespace zalrator.SuperDimension.Revit.Commands.Private;

using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CommandLocationCurve : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
    {
        var uiDocument = commandData.Application.ActiveUIDocument;
        var document = uiDocument.Document;
        var view = uiDocument.ActiveView;
        var elements = uiDocument.Selection.GetElementIds().Select(id => document.GetElement(id));

        // Elements without a LocationCurve, or whose curve is an arc or other non-line curve, are
        // left out.
        var items = elements.Where(e => e.Location is LocationCurve).Where(e => (e.Location as LocationCurve).Curve is Line);

        var dimensionService = new DimensionService();
        var geometryService = new GeometryService();

        using (var transaction = new Transaction(document))
        {
            transaction.Start("CreateNewDimensionElement");
            foreach (var element in items)
            {
                // The try sits inside the loop, so one failure does not stop the remaining
                // elements from being dimensioned.
                try
                {
                    dimensionService.CreateNewDimensionElement(document, view, element);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
            transaction.Commit();
        }

        return Result.Succeeded;
    }
}

/*
 * Dimensions the selected grids in the active view. The first Line in each grid's view geometry
 * supplies one reference, and ReferenceService.GetLinear gives a second reference for each grid.
 * Both sets are passed to ReferenceService.Show, but only the first set goes to DimensionService,
 * inside a single transaction whose failure is logged to the console.
 */
namespace zalrator.SuperDimension.Revit.Commands.Private;

using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CommandGrid : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
    {
        var uiDocument = commandData.Application.ActiveUIDocument;
        var document = uiDocument.Document;
        var view = uiDocument.ActiveView;
        var elements = uiDocument.Selection.GetElementIds().Select(id => document.GetElement(id));

        var grids = elements.OfType<Grid>(); // Both linear and arcs...
        var dimensionService = new DimensionService();
        var geometryService = new GeometryService();
        var referenceService = new ReferenceService();

        var options = new Options();
        options.View = view;
        // ComputeReferences must be on so the returned geometry carries References that a
        // dimension can attach to.
        options.ComputeReferences = true;
        options.IncludeNonVisibleObjects = true;

        // A grid whose geometry holds no Line, such as an arc grid, gives a null entry here
        // instead of being dropped. Because the query is deferred, grid geometry is read again
        // each time it is enumerated, once for Show and again for ToArray.
        var linearReferences = grids.Select(g => g.get_Geometry(options)).Select(g => g.OfType<Line>().FirstOrDefault()?.Reference);
        var linearArcReferences = grids.Select(e => referenceService.GetLinear(e, 0));

        foreach (var gridReference in linearReferences)
        {
            referenceService.Show(gridReference, document);
        }

        foreach (var gridReference in linearArcReferences)
        {
            referenceService.Show(gridReference, document);
        }

        using (var transaction = new Transaction(document))
        {
            transaction.Start("CreateNewDimensionElement");
            try
            {
                // Runs inside the transaction, so the commit below is reached even when this call
                // throws.
                dimensionService.CreateNewDimensionReferences(document, view, linearReferences.ToArray());
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
            }

            transaction.Commit();
        }

        return Result.Succeeded;
    }
}

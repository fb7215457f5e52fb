/*
 * Dimensions the selected family instances and MEP curves in the active view. GeometryService
 * collects line geometry of MEP curves and face geometry of instances, and GroupGeometryBase
 * groups it. Each group's references go to DimensionService at the centre of the group's bounding
 * box, with the group key passed as the offset. All work happens in one transaction, and groups
 * that fail are logged and skipped.
 */
namespace zalrator.SuperDimension.Revit.Commands.Private;

using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CommandLineCurveReference : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
    {
        var uiDocument = commandData.Application.ActiveUIDocument;
        var document = uiDocument.Document;
        var view = uiDocument.ActiveView;
        var elements = uiDocument.Selection.GetElementIds().Select(id => document.GetElement(id));

        var instances = elements.OfType<FamilyInstance>();
        var walls = elements.OfType<Wall>();
        var mechanicals = elements.OfType<MEPCurve>();

        var dimensionService = new DimensionService();
        var referenceService = new ReferenceService();
        var geometryService = new GeometryService();

        // An empty selection returns success before any transaction is opened.
        if (!elements.Any())
        {
            return Result.Succeeded;
        }

        XYZ origin = XYZ.Zero;

        using (var transaction = new Transaction(document))
        {
            transaction.Start("TransactionName");

            // The onlySymbol argument differs between the two element kinds. Both queries are
            // deferred and run only when enumerated.
            var instanceReferences = instances.SelectMany(g => geometryService.GetGeometryFaces(g, view, onlySymbol: true));
            var mechanicalReferences = mechanicals.SelectMany(g => geometryService.GetGeometryLines(g, view, false));
            var geometries = geometryService.GroupGeometryBase(mechanicalReferences, instanceReferences);

            foreach (var group in geometries)
            {
                System.Console.WriteLine($"{group.Key} {group.Value.Count}");

                var offset = group.Key;

                var references = group.Value.Select(e => e.Reference);
                var points = group.Value.Select(e => e.Origin).ToList();

                // First throws on an empty group; otherwise the box grows to enclose every origin
                // in the group.
                var outline = new Outline(points.First(), points.First());
                foreach (var point in points)
                {
                    outline.AddPoint(point);
                }

                // Here the key is not added to the origin: origins (0,0,0) and (4,2,0) give the
                // centre (2,1,0).
                origin = (outline.MaximumPoint + outline.MinimumPoint) / 2;
                try
                {
                    // A thrown error is written to the console and the next group is tried; the
                    // transaction still commits.
                    dimensionService.CreateNewDimensionReferencesOld(document, view, origin, offset, references.ToArray());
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

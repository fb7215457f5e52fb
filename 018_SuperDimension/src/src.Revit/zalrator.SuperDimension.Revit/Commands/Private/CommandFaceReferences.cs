/*
 * Adds dimensions to the selected family instances and walls in the active view. GeometryService
 * collects face geometry from both kinds of element, GroupGeometryBase groups it, and each group's
 * references go to DimensionService with a placement point taken from the group's bounding box.
 * All dimensions are created in one transaction, and a group that fails is logged and skipped
 * while the rest are still committed.
 */
namespace zalrator.SuperDimension.Revit.Commands.Private;

using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CommandFaceReferences : IExternalCommand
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

        // An empty selection returns success here, before any transaction is opened.
        if (!elements.Any())
        {
            return Result.Succeeded;
        }

        XYZ origin = XYZ.Zero;

        using (var transaction = new Transaction(document))
        {
            transaction.Start("TransactionName");

            // These queries are deferred, so GetGeometryFaces runs only when the sequences are
            // enumerated, which is no earlier than the grouping below inside the open transaction.
            var instanceReferences = instances.SelectMany(g => geometryService.GetGeometryFaces(g, view));
            var wallsReferences = walls.SelectMany(g => geometryService.GetGeometryFaces(g, view, false));

            var geometries = geometryService.GroupGeometryBase(instanceReferences, wallsReferences);

            foreach (var group in geometries)
            {
                var points = group.Value.Select(e => e.Origin).ToList();
                // The box starts with zero size at the first origin and grows to enclose every
                // origin, so each group must hold at least one item or First throws.
                var outline = new Outline(points.First(), points.First());
                foreach (var point in points)
                {
                    outline.AddPoint(point);
                }

                System.Console.WriteLine($"{group.Key} {group.Value.Count}");

                origin = (outline.MaximumPoint + outline.MinimumPoint) / 2;
                origin = outline.MaximumPoint + outline.MaximumPoint.Normalize() * 2;
                // The placement corner is min X, max Y and max Z of the box: origins (0,0,0) and
                // (4,2,1) give (0,2,1).
                origin = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z);
                var sizeX = outline.MaximumPoint - outline.MinimumPoint;

                var offset = group.Key;
                // The group key is added to that corner, so a key of (0,1,0) moves (0,2,1) to
                // (0,3,1), and the same key is also passed on as the offset.
                origin += offset;
                var references = group.Value.Select(e => e.Reference);
                // A failure is only written to the console; the loop moves on to the next group
                // and the transaction still commits the others.
                try {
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

    public XYZ GetPoint(Autodesk.Revit.UI.Selection.Selection selection)
    {
        try
        {
            return selection.PickPoint();
        }
        catch (System.Exception)
        {
            return XYZ.Zero;
        }
    }
}

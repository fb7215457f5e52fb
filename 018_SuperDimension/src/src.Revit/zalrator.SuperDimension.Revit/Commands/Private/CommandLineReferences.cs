/*
 * Dimensions the selected grids, family instances and walls in the active view, and adds helpers
 * for grouping lines by direction and picking a point. GeometryService collects grid and instance
 * line geometry plus wall face geometry, and GroupGeometryBase groups it. Each group's references
 * go to DimensionService at a corner of the group's bounding box shifted by the group key. All
 * groups are dimensioned in one transaction; a failing group has its items and the error written
 * to the console and is skipped.
 */
namespace zalrator.SuperDimension.Revit.Commands.Private;

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class CommandLineReferences : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
    {
        var uiDocument = commandData.Application.ActiveUIDocument;
        var document = uiDocument.Document;
        var view = uiDocument.ActiveView;
        var elements = uiDocument.Selection.GetElementIds().Select(id => document.GetElement(id));

        var instances = elements.OfType<FamilyInstance>();
        var grids = elements.OfType<Grid>();
        var walls = elements.OfType<Wall>();

        var dimensionService = new DimensionService();
        var referenceService = new ReferenceService();
        var geometryService = new GeometryService();

        // An empty selection returns success before a transaction is started.
        if (!elements.Any())
        {
            return Result.Succeeded;
        }

        XYZ origin = XYZ.Zero;

        using (var transaction = new Transaction(document))
        {
            transaction.Start("TransactionName");

            var gridReferences = grids.SelectMany(g => geometryService.GetGeometryLines(g, view, onlySymbol: false));
            var instanceReferences = instances.SelectMany(g => geometryService.GetGeometryLines(g, view, onlySymbol: true));
            var wallsReferences = walls.SelectMany(g => geometryService.GetGeometryFaces(g, view, false));

            // Count enumerates the deferred wall query, so GetGeometryFaces runs for every wall
            // here and runs again when the grouping enumerates it.
            System.Console.WriteLine(wallsReferences.Count());

            var geometries = geometryService.GroupGeometryBase(gridReferences, instanceReferences, wallsReferences);

            foreach (var group in geometries)
            {
                var points = group.Value.Select(e => e.Origin).ToList();
                // First throws on an empty group; otherwise the box grows to enclose every origin.
                var outline = new Outline(points.First(), points.First());
                foreach (var point in points)
                {
                    outline.AddPoint(point);
                }

                System.Console.WriteLine($"{group.Key} {group.Value.Count}");

                var offset = group.Key;

                var references = group.Value.Select(e => e.Reference);

                origin = (outline.MaximumPoint + outline.MinimumPoint) / 2;
                origin = outline.MaximumPoint + outline.MaximumPoint.Normalize() * 2;
                // The corner is min X, max Y and max Z of the box: origins (0,0,0) and (4,2,1)
                // give (0,2,1).
                origin = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z);
                var sizeX = outline.MaximumPoint - outline.MinimumPoint;

                // The key shifts the corner, so a key of (1,0,0) turns (0,2,1) into (1,2,1); the
                // same key also goes in as the offset.
                origin += group.Key;
                try
                {
                    dimensionService.CreateNewDimensionReferencesOld(document, view, origin, offset, references.ToArray());
                }
                catch (System.Exception e)
                {
                    // Every item of the failed group is printed before the message, so the
                    // offending references can be traced; the loop then continues.
                    foreach (var item in group.Value)
                    {
                        System.Console.WriteLine(item);
                    }

                    System.Console.WriteLine(e.Message);
                }
            }

            transaction.Commit();
        }


        foreach (var item in instances)
        {
            foreach (var ll in geometryService.GetGeometry<Line>(item, view))
            {

            }
        }

        return Result.Succeeded;
    }

    /// <summary>
    /// Splits lines into groups whose directions are parallel or opposite, judged by a zero-length
    /// cross product against the first line of each group. The input list is emptied as lines move
    /// out, so it must be modifiable and the caller loses its contents. Directions (1,0,0), (0,1,0)
    /// and (-1,0,0) give [[first, third], [second]].
    /// </summary>
    public IList<List<Line>> GroupLinesByDirection(IList<Line> lines)
    {
        var linesGrouped = new List<List<Line>>();
        // Each pass removes at least its base line, so the loop ends once every line has been
        // placed.
        while (lines.Any())
        {
            var linesFromDirection = new List<Line>();
            var baseLine = lines.First();
            linesFromDirection.Add(baseLine);
            lines.Remove(baseLine);

            linesGrouped.Add(linesFromDirection);

            // Iterates a copy because the body removes from lines, which would break an enumerator
            // over the list itself.
            var linesToSearch = lines.ToArray();
            foreach (var itemLine in linesToSearch)
            {
                var result = baseLine.Direction.CrossProduct(itemLine.Direction);
                if (result.IsZeroLength())
                {
                    linesFromDirection.Add(itemLine);
                    lines.Remove(itemLine);
                }
            }
        }

        return linesGrouped;
    }

    /// <summary>
    /// Returns the point the user picks, or XYZ.Zero if PickPoint throws for any reason, including
    /// the user cancelling. A caller cannot tell that from a pick at the origin.
    /// </summary>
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

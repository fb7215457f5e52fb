/*
 * Places one dimension for each direction group of geometry references taken from the selected
 * elements in the active view. GeometryService collects the references and groups them by a
 * direction key. Each reference is tested by ValidateReferenceOnView, and those it flags are
 * removed from the group. The dimension line is placed just beyond the combined bounding box of
 * the remaining elements. All work, including the temporary probe elements, happens inside one
 * transaction, which is committed with CommitIgnoreFailure.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Extensions;
using zalrator.SuperDimension.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandShow : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidocument = commandData.Application.ActiveUIDocument;
            Document document = uidocument.Document;
            View view = uidocument.ActiveView;

            IEnumerable<Element> elements = uidocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id));

            GeometryService geometryService = new GeometryService();
            DimensionService dimensionService = new DimensionService();
            CurveService curveService = new CurveService();

            IEnumerable<GeometryService.GeometryReference> references = elements
                .SelectMany(e => geometryService.GetGeometryReferences(e, view));

            // The result maps a direction vector (Key) to the list of references that share it
            // (Value).
            var group = geometryService.GroupGeometryReferences(references);

            using (var transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");
                {
                    foreach (var item in group)
                    {
                        XYZ key = item.Key;
                        List<GeometryService.GeometryReference> value = item.Value;

                        // A zero-length key gives no direction to measure along, so that group is
                        // skipped.
                        if (key.IsZeroLength())
                            continue;

                        XYZ centroid = geometryService.ComputeCentroid(value.Select(e => e.Origin));

                        // The loop runs over a copy because it removes entries from value, and
                        // removing from the list being enumerated would throw.
                        foreach (var geo in value.ToArray())
                        {
                            if (ValidateReferenceOnView(document, view, dimensionService, curveService, geo))
                                value.Remove(geo);
                        }

                        // This query is lazy, so it reflects the removals made above.
                        var references1 = value.Select(e => e.Reference);

                        var count1 = references1.Count();
                        // Skips a group once every one of its references has been removed.
                        if (count1 == 0)
                            continue;

                        Console.WriteLine($"{value.Count} {key} {count1}");

                        // The outline starts from the first element's box and grows until it
                        // encloses the boxes of all remaining elements.
                        Outline outline = null;
                        foreach (var geo in value)
                        {
                            var bb = geo.Element.get_BoundingBox(view);
                            outline ??= new Outline(bb.Min, bb.Max);
                            outline.AddPoint(bb.Min);
                            outline.AddPoint(bb.Max);
                        }

                        XYZ center = (outline.MaximumPoint + outline.MinimumPoint) / 2;

                        var firstGeo = value.First();
                        XYZ referenceDirection = firstGeo.ReferenceDirection;

                        // Cosine between the direction from the outline's minimum to its centre
                        // and the key. For an outline from (0,0,0) to (4,0,0) with key (1,0,0),
                        // the direction is (1,0,0) and the factor is 1.
                        var factor = center.Subtract(outline.MinimumPoint).Normalize().DotProduct(key);

                        centroid = outline.MaximumPoint;
                        referenceDirection = new XYZ(-referenceDirection.X, referenceDirection.Y, referenceDirection.Z);
                        // The dimension line passes through the outline's max corner, pushed out
                        // by twice the X-mirrored reference direction times factor. With direction
                        // (0,1,0) and factor 1 it sits at max + (0,2,0).
                        centroid += 2 * referenceDirection * factor;

                        // If one group fails, the exception is printed and the remaining groups
                        // are still dimensioned.
                        try
                        {
                            dimensionService.CreateNewDimensionReferences(
                                document,
                                view,
                                centroid,
                                key,
                                references1.ToArray());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                }
                transaction.CommitIgnoreFailure();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns true when a probe dimension, drawn from a one-unit model line at the reference
        /// origin to the reference itself, measures a negative value. A null value gives false.
        /// Both probe elements are deleted again, so this must run inside an open transaction.
        /// </summary>
        private static bool ValidateReferenceOnView(Document document, View view, DimensionService dimensionService, CurveService curveService, GeometryService.GeometryReference geometry)
        {
            bool isValid = false;

            var line = curveService.NewModelLine(document, geometry.Origin, geometry.ReferenceDirection, 1);

            var newDim = dimensionService.CreateNewDimensionReferences(document, view, XYZ.Zero, geometry.ReferenceDirection,
            new Reference(line),
                geometry.Reference);

            if (newDim.Value is { } value && value < 0.0)
            {
                isValid = true;
            }

            // The probe dimension is deleted before the line it references.
            document.Delete(newDim.Id);
            document.Delete(line.Id);

            return isValid;
        }
    }
}

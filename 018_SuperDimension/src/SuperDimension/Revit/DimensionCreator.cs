/*
 * Builds dimensions for a set of elements in a view. Their geometry references are collected and
 * grouped by direction through GeometryService, and each group with at least two references
 * becomes one dimension from DimensionService. All dimensions are made in one transaction
 * committed with warnings discarded. The returned list holds only the dimensions actually created.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// DimensionCreator
    /// </summary>
    public class DimensionCreator
    {
        public DimensionCreator()
        {
        }

        /// <summary>
        /// Create: one dimension per group of parallel references of the elements, along the view's horizontal (right)
        /// or vertical (up) direction, or along the other directions (others), placed beside the elements.
        /// </summary>
        public IList<Dimension> Create(Document document, View view, ICollection<ElementId> ids, DimensionType type, bool up, bool right, bool others)
        {
            var result = new List<Dimension>();
            GeometryService geometryService = new GeometryService();
            DimensionService dimensionService = new DimensionService();

            // Ids that resolve to no element are dropped.
            var elements = ids.Select(id => document.GetElement(id)).Where(e => e is not null).ToList();
            var references = elements.SelectMany(e => geometryService.GetGeometryReferences(e, view));
            var group = geometryService.GroupGeometryReferences(references);

            // The min and max corners of each element's view bounding box place the dimension
            // lines; nothing is created when no element has a box.
            var points = elements.Select(e => e.get_BoundingBox(view)).Where(b => b is not null).SelectMany(b => new[] { b.Min, b.Max }).ToList();
            if (!points.Any()) return result;
            var centroid = geometryService.ComputeCentroid(points);

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Super Dimension");
                foreach (var item in group)
                {
                    var key = item.Key;
                    // A group needs a non-zero direction and at least two references for a
                    // dimension to span.
                    if (key.IsZeroLength() || item.Value.Count < 2)
                        continue;

                    var isRight = key.Parallel(view.RightDirection);
                    var isUp = key.Parallel(view.UpDirection);
                    // A direction counts as "others" only when it is parallel to neither view
                    // axis, and each kind is kept only if its flag is set.
                    if (!(isRight && right || isUp && up || !isRight && !isUp && others))
                        continue;

                    // Beside the elements: above them for a horizontal dimension, to their right for a vertical one.
                    var side = isRight ? view.UpDirection : isUp ? view.RightDirection : key.CrossProduct(view.ViewDirection).Normalize();
                    // Projects every corner onto side and adds 2 internal length units. If the
                    // farthest corner lies 5 along side from the centroid, the line sits 7 away, 2
                    // past the elements.
                    var distance = points.Max(p => (p - centroid).DotProduct(side)) + 2;
                    var origin = centroid + side * distance;

                    var dimension = dimensionService.CreateNewDimensionReferences(document, view, origin, key,
                        item.Value.Select(e => e.Reference).ToArray());
                    // A null result from DimensionService skips this group and the loop continues.
                    if (dimension is null)
                        continue;
                    if (type is not null)
                        dimension.ChangeTypeId(type.Id);
                    result.Add(dimension);
                }
                transaction.CommitIgnoreFailure();
            }
            return result;
        }
    }
}

using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services;

public class BoundingBoxIntersectsService
{
    /// <summary>
    /// Retrieves elements that intersect with the bounding box of the specified element within a given tolerance.
    /// </summary>
    /// <param name="element">The element whose bounding box will be used to find intersecting elements.</param>
    /// <param name="tolerance">The tolerance value used to enlarge the bounding box for intersection tests.</param>
    /// <returns>An IEnumerable of elements that intersect with the bounding box of the specified element.</returns>
    public IEnumerable<Element> Select(Element element, double tolerance)
    {
        return Select(element, (BuiltInCategory[])null, tolerance);
    }

    /// <summary>
    /// Selects elements that intersect with the bounding box of the specified element.
    /// </summary>
    /// <param name="element">The element whose bounding box will be used for intersection tests.</param>
    /// <returns>An enumerable collection of elements that intersect with the bounding box of the specified element.</returns>
    public IEnumerable<Element> Select(Element element)
    {
        return Select(element, (BuiltInCategory[])null, 0);
    }

    /// <summary>
    /// Selects elements that intersect with the bounding box of the specified element and are of the specified category.
    /// </summary>
    /// <param name="element">The element whose bounding box is used to find intersecting elements.</param>
    /// <param name="builtInCategory">The built-in category to filter the intersecting elements.</param>
    /// <returns>An enumerable list of elements that intersect with the bounding box of the specified element and are of the specified category.</returns>
    public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory)
    {
        return Select(element, builtInCategory, 0);
    }

    /// <summary>
    /// Selects elements that intersect with the bounding box of a given element within a tolerance value and a specific built-in category.
    /// </summary>
    /// <param name="element">The element for which the bounding box is used.</param>
    /// <param name="builtInCategory">The built-in category to filter elements.</param>
    /// <param name="tolerance">The tolerance value for the bounding box intersection test.</param>
    /// <returns>An IEnumerable of elements that intersect with the bounding box of the given element within the specified tolerance and category.</returns>
    public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory, double tolerance)
    {
        return Select(element, new BuiltInCategory[] { builtInCategory }, tolerance);
    }

    /// <summary>
    /// Selects elements that intersect with the bounding box of the specified element and belong to the specified built-in categories.
    /// </summary>
    /// <param name="element">The element whose bounding box is used for intersection testing.</param>
    /// <param name="builtInCategorys">An array of built-in categories to filter the intersecting elements.</param>
    /// <param name="tolerance">The tolerance value used to expand the bounding box for intersection testing.</param>
    /// <returns>An enumerable collection of elements that intersect with the bounding box of the specified element and belong to the specified built-in categories.</returns>
    public IEnumerable<Element> Select(Element element, BuiltInCategory[] builtInCategorys = null, double tolerance = 0)
    {
        var document = element.Document;
        // Precondition: the element needs a model-space bounding box. get_BoundingBox(null)
        // returns null for an element without one, and the next line would then throw.
        var boundingBox = element.get_BoundingBox(null);
        var outline = new Outline(boundingBox.Min, boundingBox.Max);
        var intersects = new BoundingBoxIntersectsFilter(outline);

        // Zero keeps the plain filter. A nonzero tolerance, in internal feet, is passed to the
        // filter to adjust the box.
        if (tolerance != 0)
        {
            intersects = new BoundingBoxIntersectsFilter(outline, tolerance);
        }

        // Types are skipped and the element itself is excluded, so it never appears in its own
        // result. The test compares axis-aligned boxes only, so elements whose geometry does not
        // touch can still be returned.
        var collector = new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .Excluding(new List<ElementId>() { element.Id })
            .WherePasses(intersects);

        // Null means no category restriction.
        if (builtInCategorys is not null)
        {
            var multiCategoryFilter = new ElementMulticategoryFilter(builtInCategorys);
            collector = collector.WherePasses(multiCategoryFilter);
        }

        // ToElements runs the query now and returns a list, not a deferred sequence.
        return collector.ToElements();
    }
}

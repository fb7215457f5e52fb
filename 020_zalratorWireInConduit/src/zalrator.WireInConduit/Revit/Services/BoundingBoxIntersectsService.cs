/*
 * Finds the elements of a document whose bounding boxes intersect the model bounding box of a
 * given element. All the overloads pass into the last Select. It builds an outline from the box,
 * keeps non-type elements other than the element itself, and, when categories are given, keeps
 * only those categories. A tolerance of zero uses the filter without one; any other value is
 * passed to the filter.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class BoundingBoxIntersectsService
    {
        public IEnumerable<Element> Select(Element element, double tolerance) =>
            Select(element, builtInCategorys: null, tolerance);

        public IEnumerable<Element> Select(Element element) =>
            Select(element, builtInCategorys: null, 0);

        public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory) =>
            Select(element, builtInCategory, 0);

        public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory, double tolerance) =>
            Select(element, new[] { builtInCategory }, tolerance);

        public IEnumerable<Element> Select(Element element, BuiltInCategory[] builtInCategorys = null, double tolerance = 0)
        {
            var document = element.Document;
            // The null view asks for the model bounding box, so the result does not depend on any
            // view.
            var box = element.get_BoundingBox(null);
            var outline = new Outline(box.Min, box.Max);
            var filter = new BoundingBoxIntersectsFilter(outline);
            // For this filter a positive tolerance also accepts boxes that far apart, and a
            // negative one requires that much overlap.
            if(tolerance != 0)
            {
                filter = new BoundingBoxIntersectsFilter(outline, tolerance);
            }
            
            var elementCollector = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .Excluding(new List<ElementId>() { element.Id })
                .WherePasses(filter);

            if (builtInCategorys != null)
            {
                // An element passes when it belongs to any one of the listed categories.
                ElementFilter multiCategoryFilter = new ElementMulticategoryFilter(builtInCategorys);
                elementCollector = elementCollector.WherePasses(multiCategoryFilter);
            }

            // ToElements runs the query at once and returns the matches as a list.
            return elementCollector.ToElements();
        }
    }
}

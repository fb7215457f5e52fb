/*
 * Collects the non-type elements whose bounding boxes intersect a given element's model bounding
 * box, optionally limited to some categories. Every overload funnels into the last Select, filling
 * in no category filter and zero tolerance.
 */
using Autodesk.Revit.DB;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class BoundingBoxIntersectsService
    {
        public IEnumerable<Element> Select(Element element, double tolerance)
        {
            return Select(element, (BuiltInCategory[])null, tolerance);
        }

        public IEnumerable<Element> Select(Element element)
        {
            return Select(element, (BuiltInCategory[])null, 0);
        }

        public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory)
        {
            return Select(element, builtInCategory, 0);
        }

        public IEnumerable<Element> Select(Element element, BuiltInCategory builtInCategory, double tolerance)
        {
            return Select(element, new[] { builtInCategory }, tolerance);
        }

        public IEnumerable<Element> Select(Element element, BuiltInCategory[] builtInCategorys = null, double tolerance = 0)
        {
            var document = element.Document;
            // A null view gives the model-space box rather than a view-specific one.
            var boundingBox = element.get_BoundingBox(null);
            var outline = new Outline(boundingBox.Min, boundingBox.Max);
            var filter = new BoundingBoxIntersectsFilter(outline);
            // Zero keeps the single-argument filter; any other value is handed to the filter's
            // tolerance constructor.
            if (tolerance != 0)
            {
                filter = new BoundingBoxIntersectsFilter(outline, tolerance);
            }

            var collector = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .Excluding(new List<ElementId>() { element.Id })
                .WherePasses(filter);

            // Null means no category restriction; when an array is given, an element in any one of
            // its categories passes.
            if(builtInCategorys is not null)
            {
                var filterBuiltInCategorys = new ElementMulticategoryFilter(builtInCategorys);
                collector = collector.WherePasses(filterBuiltInCategorys);
            }

            // The collector is evaluated only here, returning the matches as a list.
            return collector.ToElements();
        }
    }
}

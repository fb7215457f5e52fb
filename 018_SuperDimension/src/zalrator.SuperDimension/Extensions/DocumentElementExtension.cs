/*
 * LINQ helpers for querying a document's elements by CLR type. The SelectElements overloads all
 * funnel into the filter version. It limits the collector to element types or to instances
 * depending on whether TElement derives from ElementType, applies the optional filter, and then
 * restricts by class.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Extensions
{
    public static class DocumentElementExtension
    {
        public static IEnumerable<ElementId> ToElementId<TElement>(this IEnumerable<TElement> elements)
            where TElement : Element
        {
            // The ids are produced lazily as the result is enumerated.
            return elements.Select(e => e.Id);
        }

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document)
            where TElement : Element => SelectElements<TElement>(document, elementFilter: null);

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document, BuiltInCategory builtInCategory)
            where TElement : Element => SelectElements<TElement>(document, new ElementCategoryFilter(builtInCategory));

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document, ElementFilter elementFilter)
            where TElement : Element
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // For example, DimensionType derives from ElementType and is searched among types,
            // while Wall is searched among placed instances.
            if (typeof(ElementType).IsAssignableFrom(typeof(TElement)))
            {
                collector = collector.WhereElementIsElementType();
            }
            else
            {
                collector = collector.WhereElementIsNotElementType();
            }
            // A null filter leaves the collector without an extra filter.
            if (elementFilter != null)
                collector = collector.WherePasses(elementFilter);

            // OfClass filters inside Revit, and OfType casts the results to TElement.
            return collector
                .OfClass(typeof(TElement))
                .OfType<TElement>();
        }
    }
}

/*
 * Extension methods that convert between ElementId sequences and Element sequences for one
 * document. The results are lazy LINQ queries, so the document lookups happen only when the result
 * is enumerated.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Revit.Command
{
    public static class ElementIdExtension
    {
        public static IEnumerable<Element> ToElements(this IEnumerable<ElementId> elementIds, Document document)
        {
            // This method is not an iterator, so a null document throws at call time rather than
            // on enumeration.
            if(document == null) throw new ArgumentNullException(nameof(document));
            return elementIds.Select(id => document.GetElement(id));
        }

        public static IEnumerable<T> ToElements<T>(this IEnumerable<ElementId> elementIds, Document document) where T : Element
        {
            // OfType drops ids whose element is null or is not of type T.
            return elementIds.ToElements(document).OfType<T>();
        }

        public static IEnumerable<ElementId> ToElementIds<T>(this IEnumerable<T> elements) where T : Element
        {
            return elements.Select(element => element.Id);
        }
    }
}

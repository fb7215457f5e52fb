using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.DB
{
    public static class ElementIdExtension
    {
        /// <summary>
        /// The ElementId written in the text (its integer value), or the given ElementId when the text is no number.
        /// </summary>
        public static ElementId Parse(this ElementId elementId, string value)
        {
            return long.TryParse(value, out var id) ? new ElementId(id) : elementId;
        }

        /// <summary>
        /// The element of the id in the document, when it is a T; otherwise null.
        /// </summary>
        public static T GetElement<T>(this ElementId elementId, Document document) where T : Element
        {
            return document.GetElement(elementId) as T;
        }

        public static T ToElement<T>(this ElementId elementId, Document document) where T : Element
        {
            return elementId.GetElement<T>(document);
        }

        public static IEnumerable<Element> ToElements(this IEnumerable<ElementId> elementIds, Document document)
        {
            return elementIds.Select(document.GetElement).Where(e => e != null);
        }

        public static IEnumerable<T> ToElements<T>(this IEnumerable<ElementId> elementIds, Document document) where T : Element
        {
            return elementIds.ToElements(document).OfType<T>();
        }

        /// <summary>
        /// Is the id the id of the built-in category.
        /// </summary>
        public static bool AreEquals(this ElementId elementId, BuiltInCategory builtInCategory)
        {
            return elementId == new ElementId(builtInCategory);
        }
    }
}

using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleIdling.Extensions
{
    public static class ElementFilterUtils
    {
        /// <summary>
        /// The filter joined with the quick filter "element type or not element type", so that the collector runs over
        /// every element of the document: element types (like conduit types) and instances both pass when the filter passes them.
        /// </summary>
        public static ElementFilter GenereteNotElementType(ElementFilter elementFilter)
        {
            var elementTypeOrNot = new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true));
            return new LogicalAndFilter(elementFilter, elementTypeOrNot);
        }
    }
}

using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.DB
{
    public static class DocumentExtension
    {
        public static IEnumerable<T> GetElementTypes<T>(this Document document) where T : ElementType
        {
            return new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfType<T>();
        }

        /// <summary>
        /// The elements of the document that are T and pass every filter.
        /// </summary>
        public static IEnumerable<T> GetElements<T>(this Document document, params ElementFilter[] filters) where T : Element
        {
            var collector = new FilteredElementCollector(document)
                .WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));
            foreach (var filter in filters)
                collector = collector.WherePasses(filter);
            return collector.OfType<T>();
        }

        public static T GetFirstElement<T>(this Document document, params ElementFilter[] filters) where T : Element
        {
            return document.GetElements<T>(filters).FirstOrDefault();
        }
    }
}

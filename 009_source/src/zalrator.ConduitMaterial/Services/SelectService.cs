/*
 * Query helpers over FilteredElementCollector that return element types of a class, element
 * instances of a class, or instances of a category placed with a given type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ConduitMaterial.Services
{
    public class SelectService
    {
        /// <summary>
        /// Returns a deferred query; the collector runs only when the result is enumerated.
        /// </summary>
        public IEnumerable<T> SelectTypes<T>(Document document) where T : ElementType
        {
            return new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(T))
                .Cast<T>();
        }
        public IEnumerable<T> SelectElements<T>(Document document) where T : Element
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(T))
                .Cast<T>();
        }
        /// <summary>
        /// Matches instances whose SYMBOL_ID_PARAM equals typeId; for example,
        /// BuiltInCategory.OST_Conduit with a conduit type id yields every conduit placed with that
        /// type.
        /// </summary>
        public IEnumerable<T> SelectElementsByType<T>(Document document, BuiltInCategory builtInCategory, ElementId typeId) where T : Element
        {
            return GetInstances(document, builtInCategory, typeId, BuiltInParameter.SYMBOL_ID_PARAM).Cast<T>();
        }

        private IEnumerable<Element> GetInstances(Document document, BuiltInCategory builtInCategory, ElementId elementId, BuiltInParameter builtInParameter)
        {
            // An equality rule on the given built-in parameter, chained below with the category
            // filter so an element must pass both.
            var filter = new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(builtInParameter), elementId));
            var categoryFilter = new ElementCategoryFilter(builtInCategory);

            // ToList runs the collector immediately, unlike the two class-based queries above.
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(categoryFilter)
                .WherePasses(filter)
                .ToList();
        }
    }
}

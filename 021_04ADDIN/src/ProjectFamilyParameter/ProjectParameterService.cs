/*
 * Maps each project parameter binding in a document to the id of its ParameterElement and answers
 * lookups from that map. SelectParameterElementBindings walks document.ParameterBindings to build
 * the dictionary. Both SelectElementBinding overloads and the generic variant call it again on
 * every use, so each lookup rebuilds the whole map from the current document. Select then turns a
 * binding into the elements it applies to, using its bound categories and whether it is an
 * instance or a type binding.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ProjectParameterService
    {
        /// <summary>
        /// Returns null when the parameter has no binding in the document.
        /// </summary>
        public ElementBinding SelectElementBinding(Document document, ElementId parameterElementId)
        {
            if (SelectParameterElementBindings(document)
                .TryGetValue(parameterElementId, out ElementBinding elementBinding))
            {
                return elementBinding;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as above, with the document taken from the parameter element itself.
        /// </summary>
        public ElementBinding SelectElementBinding(ParameterElement parameterElement)
        {
            var document = parameterElement.Document;
            if (SelectParameterElementBindings(document)
                .TryGetValue(parameterElement.Id, out ElementBinding elementBinding))
            {
                return elementBinding;
            }
            return null;
        }

        public IEnumerable<Element> Select(Document document, ElementBinding elementBinding)
        {
            // Only entries that are Category objects add their ids to the category filter.
            var categoryFilter = new ElementMulticategoryFilter(elementBinding.Categories.OfType<Category>().Select(e => e.Id).ToArray());
            // The bool is passed as the filter's inverted flag. True, for an instance binding,
            // keeps non-type elements. False, for a type binding, keeps only element types.
            var isElementType = elementBinding is InstanceBinding;

            return new FilteredElementCollector(document)
                .WherePasses(
                    new ElementIsElementTypeFilter(isElementType)
                )
                .WherePasses(categoryFilter)
                .ToElements();
        }

        /// <summary>
        /// Keeps only bindings of type T, such as InstanceBinding or TypeBinding, and casts them to
        /// it.
        /// </summary>
        public Dictionary<ElementId, T> SelectParameterElementBindings<T>(Document document) where T : ElementBinding
        {
            return SelectParameterElementBindings(document)
                .Where(e => e.Value is T)
                .ToDictionary(
                    keySelector: e => e.Key,
                    elementSelector: e => (T)e.Value
                );
        }

        public Dictionary<ElementId, ElementBinding> SelectParameterElementBindings(Document document)
        {
            var dictionary = new Dictionary<ElementId, ElementBinding>();

            var iterator = document.ParameterBindings.ForwardIterator();
            iterator.Reset();

            while (iterator.MoveNext())
            {
                var elemBinding = iterator.Current as ElementBinding;
                var internalDefinition = iterator.Key as InternalDefinition;
                // The key is the ParameterElement id reached through the definition's id, so it
                // matches the ids callers pass to SelectElementBinding.
                var parameterElement = document.GetElement(internalDefinition.Id) as ParameterElement;

                // Add throws if two bindings resolve to the same ParameterElement id.
                dictionary.Add(parameterElement.Id, elemBinding);
            }
            return dictionary;
        }
    }
}

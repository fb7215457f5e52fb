/*
 * Maps a document's project parameters to their category bindings and collects the elements a
 * binding covers. SelectParameterElementBindings walks the document's ParameterBindings map and
 * keys each binding by the id of the ParameterElement behind its definition. Both
 * SelectElementBinding overloads and the generic filter rebuild that whole dictionary on every
 * call and then pick from it. Select turns a binding's categories into a multicategory filter,
 * returning instances for an instance binding and element types otherwise.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ProjectParameterService
    {
        /// <summary>
        /// Returns null when no binding is keyed by parameterElementId.
        /// </summary>
        public ElementBinding SelectElementBinding(Document document, ElementId parameterElementId)
        {
            var elementBindings = SelectParameterElementBindings(document);
            if(elementBindings.TryGetValue(parameterElementId, out var elementBinding))
            {
                return elementBinding;
            }
            return null;
        }
        /// <summary>
        /// Same lookup as the overload above, taking the document from the parameter element
        /// itself.
        /// </summary>
        public ElementBinding SelectElementBinding(ParameterElement parameterElement)
        {
            var document = parameterElement.Document;
            var elementBindings = SelectParameterElementBindings(document);
            if (elementBindings.TryGetValue(parameterElement.Id, out var elementBinding))
            {
                return elementBinding;
            }
            return null;
        }

        public IEnumerable<Element> Select(Document document, ElementBinding elementBinding)
        {
            // OfType skips anything in the binding's CategorySet that is not a Category before the
            // ids are taken.
            var categories = elementBinding.Categories.OfType<Category>().Select(e => e.Id).ToArray();
            var elementMulticategoryFilter = new ElementMulticategoryFilter(categories);
            // ElementIsElementTypeFilter(true) is the inverted form and passes non-type elements.
            // So an InstanceBinding yields placed instances, and any other binding, such as a
            // TypeBinding, yields element types.
            var isInstanceElement = (elementBinding is InstanceBinding);
            return new FilteredElementCollector(document)
                .WherePasses(new ElementIsElementTypeFilter(isInstanceElement))
                .WherePasses(elementMulticategoryFilter).ToElements();
        }

        /// <summary>
        /// Filters on the runtime type of each binding. For example, T = InstanceBinding keeps only
        /// instance bindings, cast to that type, under the same keys.
        /// </summary>
        public Dictionary<ElementId, T> SelectParameterElementBindings<T>(Document document) where T : ElementBinding
        {
            return SelectParameterElementBindings(document).Where(e => e.Value is T).ToDictionary(e => e.Key, e => (T)e.Value);
        }

        public Dictionary<ElementId, ElementBinding> SelectParameterElementBindings(Document document)
        {
            var elementBindings = new Dictionary<ElementId, ElementBinding>();
            // Reset positions the iterator before the first entry, so the first MoveNext lands on
            // it.
            var iterator = document.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                var value = iterator.Current as ElementBinding;
                // The map's key is the parameter Definition. Its Id is used to fetch the
                // ParameterElement that becomes the dictionary key.
                var key = iterator.Key as InternalDefinition;
                var element = document.GetElement(key.Id) as ParameterElement;
                elementBindings.Add(element.Id, value);
            }
            return elementBindings;
        }
    }
}

/*
 * Finds project parameter bindings and the elements they apply to. SelectParameterElementBindings
 * walks the document's ParameterBindings map and keys each binding by the ParameterElement id of
 * its definition. Both SelectElementBinding overloads rebuild that whole dictionary on every call
 * and return null when the id is absent. Select turns a binding's categories into a multicategory
 * filter. It collects instances for an InstanceBinding and element types for any other binding.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ProjectParameterService
    {
        public ElementBinding SelectElementBinding(Document document, ElementId parameterElementId)
        {
            if (SelectParameterElementBindings(document).TryGetValue(parameterElementId, out ElementBinding elementBinding))
            {
                return elementBinding;
            }
            return null;
        }
        public ElementBinding SelectElementBinding(ParameterElement parameterElement)
        {
            var document = parameterElement.Document;
            if (SelectParameterElementBindings(document).TryGetValue(parameterElement.Id, out ElementBinding elementBinding))
            {
                return elementBinding;
            }
            return null;
        }

        public IEnumerable<Element> Select(Document document, ElementBinding elementBinding)
        {
            // Categories is a non-generic CategorySet, so OfType is needed to reach each
            // Category's Id.
            var ids = elementBinding.Categories.OfType<Category>().Select(e => e.Id).ToArray();
            var filterCategories = new ElementMulticategoryFilter(ids);

            var isInstanceBinding = elementBinding is InstanceBinding;

            // ElementIsElementTypeFilter(inverted) passes non-types when inverted is true. So an
            // instance binding yields instances and a type binding yields element types.
            var elements = new FilteredElementCollector(document)
                .WherePasses(new ElementIsElementTypeFilter(isInstanceBinding))
                .WherePasses(filterCategories)
                .ToElements()
                ;

            return elements;
        }

        public Dictionary<ElementId, ElementBinding> SelectParameterElementBindings(Document document)
        {
            var bindings = new Dictionary<ElementId, ElementBinding>();
            var iterator = document.ParameterBindings.ForwardIterator();
            // Reset positions the iterator before the first entry, so the first MoveNext lands on
            // it.
            iterator.Reset();
            while (iterator.MoveNext())
            {
                var binding = iterator.Current as ElementBinding;
                // The map's key is the parameter Definition. The cast to InternalDefinition gives
                // the id used to look up its ParameterElement in the document.
                var internalDefinition = iterator.Key as InternalDefinition;
                var parameterElement = document.GetElement(internalDefinition.Id) as ParameterElement;
                // Dictionary.Add throws if two bindings resolve to the same ParameterElement id.
                bindings.Add(parameterElement.Id, binding);
            }
            return bindings;
        }
    }
}

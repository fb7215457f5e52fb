/*
 * Caches one distance per element id, computed by GetDistance when an element is first added, and
 * serves it back by id.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace CircuitParameterHelpers
{
    internal partial class ElementLengthCache
    {
        Dictionary<ElementId, double> dataTable = new Dictionary<ElementId, double>();

        public void AddElements(List<Element> elements)
        {
            foreach (var element in elements)
            {
                AppendElement(element);
            }
        }

        private void AppendElement(Element element)
        {
            // The first value computed for an id is kept; adding a duplicate element later does
            // not recompute or replace it.
            if (!dataTable.ContainsKey(element.Id))
            {
                dataTable.Add(element.Id, GetDistance(element));
            }
        }

        public bool ContainsElement(ElementId elementId)
        {
            return dataTable.ContainsKey(elementId);
        }

        public double GetLength2(ElementId elementId)
        {
            // TryGetValue leaves the default 0 for an unknown id, so a missing element reads as
            // length 0 rather than throwing.
            var value = 0d;
            dataTable.TryGetValue(elementId, out value);
            return value;
        }
    }
}

using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents.Base
{
    /// <summary>
    /// Ids collected before Raise. They persist across executions until Clear is called.
    /// </summary>
    public abstract class ExternalEventBaseElementIds : ExternalEventBase
    {
        public List<ElementId> ElementIds { get; set; } = [];

        #region ElementIds
        /// <summary>
        /// Adds a collection of ElementIds
        /// </summary>
        public void AddElementIds(List<ElementId> elementIds)
        {
            ElementIds.AddRange(elementIds);
        }

        /// <summary>
        /// Adds a single ElementId
        /// </summary>
        public void AddElementId(ElementId elementId)
        {
            ElementIds.Add(elementId);
        }

        /// <summary>
        /// Adds a collection of Elements
        /// </summary>
        public void AddElements(List<Element> elements)
        {
            ElementIds.AddRange(elements.Select(e => e.Id));
        }

        /// <summary>
        /// Adds a single Element
        /// </summary>
        public void AddElement(Element element)
        {
            ElementIds.Add(element.Id);
        }

        public List<Element> GetElements()
        {
            Document document = GetDocument();
            // An id whose element no longer exists gives a null entry in the result.
            return ElementIds.Select(id => document.GetElement(id)).ToList();
        }
        public List<ElementId> GetElementIds()
        {
            // Returns the live list, not a copy; changes by the caller affect this handler.
            return ElementIds;
        }

        /// <summary>
        /// Clear all ElementIds
        /// </summary>
        public void Clear()
        {
            ElementIds.Clear();
        }
        #endregion
    }
}

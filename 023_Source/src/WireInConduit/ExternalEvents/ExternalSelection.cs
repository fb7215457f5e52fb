/*
 * Wraps a Revit external event that, when run, selects the collected element ids and zooms the
 * active view to them, leaving them selected. Callers fill the list through the Add methods and
 * then call Raise. Revit later calls Execute(UIApplication), which stores the application and runs
 * the parameterless Execute. The event field is static and shared by all instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class ExternalSelection : IExternalEventHandler
    {
        UIApplication _app;
        /// <summary>
        /// Static: every new instance overwrites it with an event bound to itself, so Raise on any
        /// instance runs the most recently constructed instance's Execute with that instance's ids.
        /// </summary>
        static ExternalEvent _exEvent;

        public List<ElementId> ElementIds
        {
            get => _ElementIds;
            set => _ElementIds = value;
        }
        List<ElementId> _ElementIds = new List<ElementId>();

        public ExternalSelection()
        {
            _exEvent = ExternalEvent.Create(this);
        }
        public void Execute(UIApplication app)
        {
            _app = app;
            Execute();
        }
        public string GetName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Accepts any sequence, and it is enumerated once by AddRange.
        /// </summary>
        public void AddElementIds(IEnumerable<ElementId> elementIds)
        {
            ElementIds.AddRange(elementIds);
        }
        public void AddElementId(ElementId elementId)
        {
            ElementIds.Add(elementId);
        }
        public void AddElement(Element element)
        {
            ElementIds.Add(element.Id);
        }

        public void Clear()
        {
            ElementIds.Clear();
        }
        public void Raise()
        {
            _ = _exEvent.Raise();
        }

        public void Execute()
        {
            // With an empty list nothing changes; the ids stay selected afterwards, and the list
            // is not cleared.
            if (ElementIds.Any())
            {
                _app.ActiveUIDocument.Selection.SetElementIds(ElementIds);
                _app.ActiveUIDocument.ShowElements(ElementIds);
            }
        }
    }
}

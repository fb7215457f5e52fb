/*
 * Runs subclass work inside Revit's API context. Constructing a handler creates an ExternalEvent
 * bound to it, and Raise queues that event. When Revit later calls Execute(UIApplication), the
 * application is stored and then the abstract Execute runs. The second class adds a list of
 * element ids that callers fill before raising, and that subclasses read back either as ids or as
 * elements of the active document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents.Base
{
    public abstract class ExternalEventBase : IExternalEventHandler
    {
        private UIApplication m_uiapp;
        private ExternalEvent m_ExternalEvent;
        public ExternalEventBase()
        {
            // The event is bound in the constructor, so every instance owns its own event and
            // Raise can be called right after construction.
            this.m_ExternalEvent = ExternalEvent.Create(this);
        }

        public void Execute(UIApplication app)
        {
            // This is stored before the subclass runs because GetDocument and GetUIApplication
            // read it, and it stays null until the first execution.
            uiapp = app;
            Execute();
        }

        public string GetName() => GetType().Name;

        public void Raise()
        {
            this.m_ExternalEvent.Raise();
        }

        public UIApplication uiapp { get => m_uiapp; private set => m_uiapp = value; }

        public UIApplication GetUIApplication() => uiapp;
        public Document GetDocument() => uiapp.ActiveUIDocument.Document;

        public abstract void Execute();
    }
    public abstract class ExternalEventBaseElementIds : ExternalEventBase
    {
        private List<ElementId> m_ElementIds = new List<ElementId>();
        public List<ElementId> ElementIds { get => m_ElementIds; set => m_ElementIds = value; }

        public void AddElementIds(List<ElementId> elementIds)
        {
            ElementIds.AddRange(elementIds);
        }

        public void AddElementId(ElementId elementId)
        {
            ElementIds.Add(elementId);
        }

        public void AddElements(List<Element> elements)
        {
            ElementIds.AddRange(elements.Select(e => e.Id));
        }
        public void AddElement(Element element)
        {
            ElementIds.Add(element.Id);
        }

        public List<Element> GetElements()
        {
            var doc = GetDocument();
            var elements = ElementIds.Select(d => doc.GetElement(d)).ToList();
            return elements;
        }
        public List<ElementId> GetElementIds()
        {
            return ElementIds;
        }
        public void Clear()
        {
            ElementIds.Clear();
        }

    }
}

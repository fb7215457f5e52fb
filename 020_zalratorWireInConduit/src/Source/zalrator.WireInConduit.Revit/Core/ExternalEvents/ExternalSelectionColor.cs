/*
 * Colors a set of elements in the active view through a Revit external event. Callers fill
 * ElementIds, set Color and Show, and call Raise, and Revit later runs Execute on its API thread.
 * Execute clears every element override in the active view first, so only the current ids end up
 * colored. It then sets the color on each id in one transaction inside an assimilated group. When
 * Show is true and the list is not empty, the elements are also selected and zoomed to. Show is
 * then reset, so each reveal needs a new request.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalSelectionColor : IExternalEventHandler
    {
        UIApplication uiapp;
        /// <summary>
        /// Static, so Raise on any instance fires the event created by the most recently
        /// constructed instance.
        /// </summary>
        static ExternalEvent externalEvent;
        public List<ElementId> ElementIds { get; set; } = [];
        public Color Color { get; set; } = new Color(200, 0, 0);
        public ExternalSelectionColor()
        {
            externalEvent = ExternalEvent.Create(this);
        }
        public bool Show { get; set; }
        public void Execute(UIApplication app)
        {
            this.uiapp = app;
            Execute();
        }
        public string GetName()
        {
            return GetType().Name;
        }

        public void AddElementIds(IEnumerable<ElementId> elementIds)
        {
            ElementIds.AddRange(elementIds);
        }
        public void AddElementId(ElementId elementId)
        {
            ElementIds.Add(elementId);
        }
        public void AddElements(IEnumerable<Element> elements)
        {
            ElementIds.AddRange(elements.Select(e => e.Id));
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
            externalEvent.Raise();
        }

        public void Execute()
        {
            var document = uiapp.ActiveUIDocument.Document;

            var tg = new TransactionGroup(document);
            tg.Start(GetName());
            using (var t = new Transaction(document, GetName()))
            {
                t.Start();
                var activeView = document.ActiveView;

                activeView.ClearElementOverrides();
                foreach (var elementId in ElementIds)
                {
                    activeView.SetElementOverridesColor(elementId, Color);
                }
                t.Commit();
            }
            tg.Assimilate();
            if(ElementIds.Any() && Show)
            {
                uiapp.ActiveUIDocument.Selection.SetElementIds(ElementIds);
                uiapp.ActiveUIDocument.ShowElements(ElementIds);
            }
            Show = false;
        }
    }
}

/*
 * Paints a list of element ids in the active view with one solid color and can also select and
 * show them, running as a Revit external event. Callers fill ElementIds, set Color and Show, then
 * call Raise. Execute clears the view's existing element overrides and applies the color to every
 * listed id in one transaction wrapped in an assimilated group. The id list is left in place for
 * the next run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalSelectionColor : IExternalEventHandler
    {
        private UIApplication m_uiapp;
        public ExternalSelectionColor()
        {
            // The event field is static, so each construction replaces it and Raise triggers the
            // newest instance.
            m_ExternalEvent = ExternalEvent.Create(this);
        }

        private static ExternalEvent m_ExternalEvent;

        private List<ElementId> m_ElementIds = new List<ElementId>();
        public List<ElementId> ElementIds { get => m_ElementIds; set => m_ElementIds = value; }

        private bool m_Show = false;
        public bool Show { get => m_Show; set => m_Show = value; }

        private Color m_Color = new Color(200, 0, 0);
        public Color Color { get => m_Color; set => m_Color = value; }
        public void Execute(UIApplication app)
        {
            m_uiapp = app;
            Execute();
        }

        public string GetName() => GetType().Name;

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
            m_ExternalEvent.Raise();
        }
        public void Execute()
        {
            var doc = m_uiapp.ActiveUIDocument.Document;

            TransactionGroup group = new TransactionGroup(doc);
            group.Start($"{GetName()}");
            using (Transaction transaction = new Transaction(doc, $"{GetName()}"))
            {
                transaction.Start();

                var view = doc.ActiveView;
                // Overrides are cleared before the new ones are applied, so each run replaces the
                // previous coloring rather than adding to it.
                GraphicOverrideExtensions.ClearElementOverrides(view);

                foreach (var elementId in ElementIds)
                {
                    GraphicOverrideExtensions.ApplyOverride(view, elementId, Color);
                }

                transaction.Commit();
            }
            // Assimilate merges the group into a single undo entry named after the handler.
            group.Assimilate();

            if (ElementIds.Any() && Show)
            {
                m_uiapp.ActiveUIDocument.Selection.SetElementIds(ElementIds);
                m_uiapp.ActiveUIDocument.ShowElements(ElementIds);
            }
            // Show is reset after every run, so selecting and zooming happen only on the run it
            // was set for.
            Show = false;
        }
    }
}

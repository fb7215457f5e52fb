/*
 * Colors elements in the active view with solid graphic overrides and can also select and zoom to
 * them, running inside a Revit external event. Callers add element ids with colors to a static
 * dictionary and then call Raise. Execute adds the sub-components of family instances to the set,
 * restores overrides saved on the previous run and clears earlier overrides chosen by their
 * transparency. It then saves each element's current override and applies the new one, all in a
 * single transaction. The dictionary, the saved-override queue, the event and both flags are
 * static, so they are shared by all instances and persist between runs until Clear is called.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using App.ConnectorTools;
using CircuitParameterHelpers;
using Resources;
using System.Collections.Generic;
using zalrator.WireInConduit.Extensions;
using System.Diagnostics;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalElementColorStatic : IExternalEventHandler
    {
        private UIApplication m_uiapp;
        private static ExternalEvent m_ExternalEvent = null;
        private static Dictionary<ElementId, Autodesk.Revit.DB.Color> ElementColors { get; set; } = new Dictionary<ElementId, Autodesk.Revit.DB.Color>();
        public static bool SelectElements { get; set; } = false;
        public static bool ShowColor { get; set; } = true;

        public ExternalElementColorStatic(bool select = false, bool showColor = true)
        {
            // The event is static, so each new instance replaces it and Raise then runs the most
            // recently constructed handler; the constructor also overwrites both static flags.
            m_ExternalEvent = ExternalEvent.Create(this);
            ExternalElementColorStatic.SelectElements = select;
            ExternalElementColorStatic.ShowColor = showColor;
        }
        public void Execute(UIApplication app)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            m_uiapp = app;
            Execute();
        }

        public string GetName() => "WireInConduit.Color";
        public void Add(IEnumerable<Element> elements, Autodesk.Revit.DB.Color? color = null)
        {
            foreach (var element in elements)
            {
                Add(element, color);
            }
        }
        public void Add(Element element, Autodesk.Revit.DB.Color? color = null)
        {
            Add(element.Id, color);
        }
        public void Add(IEnumerable<ElementId> elementIds, Autodesk.Revit.DB.Color? color = null)
        {
            foreach (var elementId in elementIds)
            {
                Add(elementId, color);
            }
        }
        public void Add(ElementId elementId, Autodesk.Revit.DB.Color? color = null)
        {
            // A missing color becomes mid grey (200, 200, 200). An id already in the dictionary
            // keeps its first color, so adding it again with another color changes nothing.
            if (color == null)
                color = new Autodesk.Revit.DB.Color(200, 200, 200);

            if (!ElementColors.ContainsKey(elementId))
                ElementColors.Add(elementId, color);
        }

        public void Clear()
        {
            ElementColors.Clear();
        }
        public void Raise()
        {
            m_ExternalEvent.Raise();
        }

        /// <summary>
        /// Holds one element's override in one view, copied from GetElementOverrides at
        /// construction, so it can be written back later to undo a color applied after it was
        /// taken.
        /// </summary>
        public class ElementIdOverrideGraphicSetting
        {
            private readonly View view;
            private readonly ElementId elementId;
            private readonly OverrideGraphicSettings overrideGraphicSetting;

            public ElementIdOverrideGraphicSetting(View view, ElementId elementId)
            {
                this.view = view;
                this.elementId = elementId;
                this.overrideGraphicSetting = new OverrideGraphicSettings(view.GetElementOverrides(elementId));
            }
            public void SetElementOverrides()
            {
                this.view.SetElementOverrides(elementId, overrideGraphicSetting);
            }
            public bool IsValid => view.IsValidObject;
            public bool IsInDocument(Document document) => view.Document.Equals(document);
            public override string ToString()
            {
                return $"{elementId}";
            }
        }
        private static Queue<ElementIdOverrideGraphicSetting> VIewOverrideGraphicSettingsQueue = new Queue<ElementIdOverrideGraphicSetting>();

        private void AddElementOverride(View view, ElementId elementId)
        {
            VIewOverrideGraphicSettingsQueue.Enqueue(new ElementIdOverrideGraphicSetting(view, elementId));
        }
        private void SetElementOverrides()
        {
            var doc = m_uiapp.ActiveUIDocument.Document;
            // The count is read once, so entries put back at the end during the loop are not
            // visited again in the same pass. Entries whose view is no longer valid are dropped,
            // entries from the active document get their saved override restored, and entries from
            // another document are kept for a later run. This must run inside an open transaction,
            // as it does in Execute.
            var count = VIewOverrideGraphicSettingsQueue.Count;
            for (int i = 0; i < count; i++)
            {
                var data = VIewOverrideGraphicSettingsQueue.Dequeue();
                if (!data.IsValid)
                    continue;
                if (data.IsInDocument(doc))
                    data.SetElementOverrides();
                else
                    VIewOverrideGraphicSettingsQueue.Enqueue(data);
            }
        }

        private void AddInstanceSubComponents(Document doc)
        {
            // ToList takes a snapshot because Add inserts into the same dictionary inside the
            // loop. Each sub-component gets a lightened version of its parent's color unless it
            // already has an entry, and sub-components added here are not expanded further in this
            // pass.
            foreach (var keyColor in ElementColors.ToList())
            {
                var elementId = keyColor.Key;
                var color = keyColor.Value;
                var familyInstance = doc.GetElement(elementId) as FamilyInstance;
                if (familyInstance != null)
                {
                    var subComponents = familyInstance.GetSubComponentIds();
                    foreach (var subComponentId in subComponents)
                    {
                        this.Add(subComponentId, GraphicOverrideExtensions.Lighten(color));
                    }
                }
            }
        }
        public void Execute()
        {
            var doc = m_uiapp.ActiveUIDocument.Document;
            var view = doc.ActiveView;
            // Every override made here uses transparency 4, and the predicate passed to
            // ClearOverridesWhere below matches that same value, so the two must stay equal.
            var transparency = 4;

            if (ShowColor)
            {
                try
                {
                    this.AddInstanceSubComponents(doc);

                    using Transaction transaction = new Transaction(doc);

                    transaction.Start($"{GetName()} [{ElementColors.Count}]");

                    SetElementOverrides();
                    GraphicOverrideExtensions.ClearOverridesWhere(view, x => x.Transparency == transparency);

                    UpdaterDisposable.Run(StringTable.Ea(), ElementColors,
                    k => {
                        var elementId = k.Key;
                        var color = k.Value;
                        // The current override is queued before it is replaced, so the snapshot
                        // keeps the element's earlier look for the next run to restore.
                        AddElementOverride(view, elementId);
                        OverrideGraphicSettings graphicSettings = GraphicOverrideExtensions.CreateSolidOverride(doc, color, transparency);
                        view.SetElementOverrides(elementId, graphicSettings);
                    });

                    transaction.Commit();

                }
                catch (System.Exception exception)
                {
                    // The exception is only written to the console. Leaving the using block
                    // without Commit disposes the started transaction, which rolls back its
                    // changes.
                    System.Console.WriteLine(exception);
                }
            }

            if (ElementColors.Count > 0 && SelectElements)
            {
                var elementIds = ElementColors.Keys;
                m_uiapp.ActiveUIDocument.Selection.SetElementIds(elementIds);
                m_uiapp.ActiveUIDocument.ShowElements(elementIds);
            }

            // Selection happens only once per request: this flag is cleared on every run, while
            // the color dictionary is kept.
            ExternalElementColorStatic.SelectElements = false;
        }
    }
}

/*
 * Keeps a static table of element ids and colors that callers fill with Add and then trigger with
 * Raise; when Revit runs the handler, it colors those elements in the active view. Each run first
 * restores overrides saved by earlier runs for the current document. It then clears overrides that
 * carry the marker transparency, adds subcomponents of family instances in a lighter color, saves
 * each element's current overrides and applies an override built from its color and the marker.
 * The elements can then be selected and shown. The table, the queue and the event are shared by
 * every instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalElementColorStatic : IExternalEventHandler
    {
        /// <summary>
        /// Shared by all instances, and each constructor call replaces it, so Raise fires the event
        /// of the handler created last.
        /// </summary>
        static ExternalEvent externalEvent = null;

        /// <summary>
        /// A snapshot of one element's overrides in one view, kept so a later run can put them
        /// back.
        /// </summary>
        public class ElementIdOverrideGraphicSetting
        {
            private readonly View view;
            private readonly ElementId elementId;
            private readonly OverrideGraphicSettings overrideGraphicSettings;

            public ElementIdOverrideGraphicSetting(View view, ElementId elementId)
            {
                this.view = view;
                this.elementId = elementId;
                // The overrides are copied here, so later changes to the view do not alter what
                // SetElementOverrides restores.
                this.overrideGraphicSettings = new OverrideGraphicSettings(view.GetElementOverrides(elementId));
            }
            public void SetElementOverrides()
            {
                view.SetElementOverrides(elementId, overrideGraphicSettings);
            }
            public bool IsValid => view.IsValidObject;
            public bool IsInDocument(Document document) => view.Document.Equals(document);
            public override string ToString() => $"{elementId}";
        }

        /// <summary>
        /// Keyed by id, so each element has one color; Clear empties this table but leaves the
        /// restore queue alone.
        /// </summary>
        private static Dictionary<ElementId, Color> ElementIdColors { get; set; } = new Dictionary<ElementId, Color>();
        public static bool SelectElements { get; set; } = false;
        public static bool ShowColor { get; set; } = true;

        /// <summary>
        /// Saved originals waiting to be restored; entries from another open document stay queued
        /// until that document is active again.
        /// </summary>
        static Queue<ElementIdOverrideGraphicSetting> ElementIdOverrideGraphicSettings = new Queue<ElementIdOverrideGraphicSetting>();


        UIApplication uiapp;
        public ExternalElementColorStatic(bool selectElements = false, bool showColor = true)
        {
            externalEvent = ExternalEvent.Create(this);
            SelectElements = selectElements;
            ShowColor = showColor;
        }

        public void Execute(UIApplication app)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            uiapp = app;
            Execute();
        }

        public string GetName()
        {
            return "Override Color Elements";
        }

        public void Add(IEnumerable<Element> elements, Color color = null)
        {
            foreach (var element in elements)
            {
                Add(element, color);
            }
        }

        public void Add(Element element, Color color = null)
        {
            Add(element.Id, color);
        }

        public void Add(IEnumerable<ElementId> elementIds, Color color = null)
        {
            foreach (var elementId in elementIds)
            {
                Add(elementId, color);
            }
        }

        /// <summary>
        /// A null color becomes gray 200,200,200, and an id already present keeps its first color:
        /// Add(id, red) followed by Add(id, blue) leaves red.
        /// </summary>
        public void Add(ElementId elementId, Color color = null)
        {
            var defaultColor = new Color(200, 200, 200);

            if (color == null)
                color = defaultColor;

            if (!ElementIdColors.ContainsKey(elementId))
                ElementIdColors.Add(elementId, color);
        }

        public void Clear()
        {
            ElementIdColors.Clear();
        }

        public void Raise()
        {
            externalEvent.Raise();
        }

        /// <summary>
        /// Loops over a copy because Add writes to the dictionary during the loop; only entries
        /// already in the table are expanded, so subcomponents of subcomponents are not added.
        /// </summary>
        void AddSubComponentIds(Document document)
        {
            foreach (var pair in ElementIdColors.ToList())
            {
                var elementId = pair.Key;
                var color = pair.Value;

                var element = document.GetElement(elementId);
                if (element is Autodesk.Revit.DB.FamilyInstance familyInstance)
                {
                    var subComponentIds = familyInstance.GetSubComponentIds();
                    foreach (var subComponentId in subComponentIds)
                    {
                        Add(subComponentId, color.SetLighter());
                    }
                }
            }
        }

        public void Execute()
        {
            // Marker value written into every override made here and matched when clearing, which
            // is how a run finds the overrides left by earlier runs.
            int Transparency = 4;

            var document = uiapp.ActiveUIDocument.Document;
            var view = document.ActiveView;

            // Override Graphic Method Circuit
            if (ShowColor)
            {
                try
                {
                    AddSubComponentIds(document);

                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start($"{GetName()} ({ElementIdColors.Count})");

                        // Runs before the new overrides are applied, so the restored originals
                        // cannot undo this run's colors.
                        Dequeue();

                        view.ClearElementOverridesIf((e) => e.Transparency == Transparency);

                        UpdaterDisposable.Run("Update Color", ElementIdColors, (idColor) =>
                        {
                            var elementId = idColor.Key;
                            var color = idColor.Value;

                            // Saved before SetElementOverrides, so the snapshot holds the override
                            // that was in place rather than the new color.
                            Enqueue(view, elementId);
                            view.SetElementOverrides(elementId, document.OverrideGraphicSolidWithLineDarker(color, Transparency));
                        });

                        transaction.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Failures in the coloring block end up here; the transaction is disposed
                    // without Commit, so Revit rolls it back.
                    Console.WriteLine(e);
                }
            }

            // Select Elements
            if (ElementIdColors.Count > 0 && SelectElements)
            {
                var elementIds = ElementIdColors.Keys;
                uiapp.ActiveUIDocument.Selection.SetElementIds(elementIds);
                uiapp.ActiveUIDocument.ShowElements(elementIds);
            }
            // Selection happens once: it must be requested again before each Raise.
            SelectElements = false;
        }

        void Enqueue(View view, ElementId elementId)
        {
            ElementIdOverrideGraphicSettings.Enqueue(new ElementIdOverrideGraphicSetting(view, elementId));
        }

        void Dequeue()
        {
            var document = uiapp.ActiveUIDocument.Document;
            var count = ElementIdOverrideGraphicSettings.Count;
            // Limited to the starting count so that settings re-queued for other documents are not
            // visited twice in one pass; settings whose view is no longer valid are dropped.
            for (int i = 0; i < count; i++)
            {
                var setting = ElementIdOverrideGraphicSettings.Dequeue();
                if (!setting.IsValid)
                    continue;
                if (setting.IsInDocument(document))
                    setting.SetElementOverrides();
                else
                    ElementIdOverrideGraphicSettings.Enqueue(setting);
            }
        }
    }
}

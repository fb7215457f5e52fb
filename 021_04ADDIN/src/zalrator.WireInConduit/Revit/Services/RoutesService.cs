/*
 * Marks conduit and cable tray elements as red or green routes for circuit elements and colors
 * them in the view. Route ids are stored through StorageElectricalSystemRoutesService, keyed by
 * the circuit element. The add methods remove ids from the opposite list before adding them, so an
 * id ends up in at most one list per circuit. Ids come from the caller or from the active UI
 * selection. Display methods collect id and color pairs into an ExternalElementColorStatic and
 * call Raise once, after all pairs are added.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class RoutesService
    {

        #region StorageService
        /// <summary>
        /// Reads and writes the red and green id lists stored on circuit elements.
        /// </summary>
        private StorageElectricalSystemRoutesService storageService = new StorageElectricalSystemRoutesService();
        #endregion StorageService

        #region Color
        /// <summary>
        /// These are the colors given to red and green route ids in every ShowRedAndGreen overload.
        /// </summary>
        private Color RED = new Color(255, 50, 50);
        private Color GREEN = new Color(50, 255, 50);
        #endregion Color

        public Element GetElement(Document document)
        {
            // SelectAll returns every circuit element, with or without stored data, so the result
            // is the first of these or null when the document has none.
            var elements = storageService.SelectAll(document);
            return elements.FirstOrDefault();
        }

        public void AddGreenSelection(Element[] elements)
        {
            // The selection is read once and applied to every element in the array.
            var elementIds = SelectElements(statusPrompt: "Select Green Elements");
            foreach (var element in elements)
            {
                // Removing the ids from red before adding them to green keeps an id from sitting
                // in both lists.
                storageService.RedRemove(element, elementIds);
                storageService.GreenAdd(element, elementIds);
            }
        }

        public void AddGreen(Document document, IEnumerable<ElementId> elementIds = default, Element element = default)
        {
            // A missing element defaults to the first circuit in the document, and missing ids
            // default to the current selection.
            element ??= GetElement(document);
            elementIds ??= SelectElements(statusPrompt: "Select Green Elements");
            storageService.RedRemove(element, elementIds);
            storageService.GreenAdd(element, elementIds);
        }

        public void AddRedSelection(Element[] elements)
        {
            var elementIds = SelectElements(statusPrompt: "Select Red Elements");
            foreach (var element in elements)
            {
                storageService.GreenRemove(element, elementIds);
                storageService.RedAdd(element, elementIds);
            }
        }

        public void AddRed(Document document, IEnumerable<ElementId> elementIds = default, Element element = default)
        {
            element ??= GetElement(document);
            elementIds ??= SelectElements(statusPrompt: "Select Red Elements");
            storageService.GreenRemove(element, elementIds);
            storageService.RedAdd(element, elementIds);
        }

        internal IEnumerable<ElementId> SelectElements(string statusPrompt)
        {
            // Returns the ids already selected in the active document; the user is not asked to
            // pick anything.
            var elementIds = RevitApplication.UIApplication.ActiveUIDocument.Selection
                .GetElementIds();

            return elementIds;
        }

        public IEnumerable<ElementId> SelectElements(Selection selection, string statusPrompt, Action<ElementId> afterPickElementId = default)
        {
            var elementIds = new List<ElementId>();
            try
            {
                // PickObjects is called again and again, and each round of picks is added. The
                // loop ends only when a pick throws, such as when the user cancels, and the catch
                // then returns what was gathered up to that point.
                while (true)
                {
                    var references = selection.PickObjects(ObjectType.Element, statusPrompt);
                    var elements = references.Select(e => e.ElementId);
                    elementIds.AddRange(elements);
                }
            }
            catch
            {
            }
            return elementIds;
        }

        public void Clear(Element element)
        {
            storageService.Reset(element);
        }

        public void Clear(Document document)
        {
            // Select yields only circuits that already carry stored data, so circuits without data
            // are left alone.
            foreach (var e in storageService.Select(document))
            {
                storageService.Reset(e);
            }
        }

        public void ShowRedAndGreen(Document document)
        {
            // One color set is filled for all circuits in the document and raised once at the end.
            var externalElementColors = new ExternalElementColorStatic(showSelection: false, showColor: true);
            foreach (var e in storageService.Select(document))
            {
                var redElementIds = storageService.RedLoad(e);
                var greenElementIds = storageService.GreenLoad(e);
                externalElementColors.Add(redElementIds, RED);
                externalElementColors.Add(greenElementIds, GREEN);
            }
            externalElementColors.Raise();
        }

        public void ShowRedAndGreen(Element element)
        {
            var externalElementColors = new ExternalElementColorStatic(showSelection: false, showColor: true);
            var redElementIds = storageService.RedLoad(element);
            var greenElementIds = storageService.GreenLoad(element);
            // The set is cleared before adding, so only this element's red and green ids are in it
            // when raised.
            externalElementColors.Clear();
            externalElementColors.Add(redElementIds, RED);
            externalElementColors.Add(greenElementIds, GREEN);
            externalElementColors.Raise();
        }

        public void ShowRedAndGreen(Element[] elements)
        {
            var externalElementColors = new ExternalElementColorStatic(showSelection: false, showColor: true);
            // The set is cleared once before the loop, so the ids of every element in the array go
            // into the same set.
            externalElementColors.Clear();
            foreach (var element in elements)
            {
                var redElementIds = storageService.RedLoad(element);
                var greenElementIds = storageService.GreenLoad(element);
                externalElementColors.Add(redElementIds, RED);
                externalElementColors.Add(greenElementIds, GREEN);
            }
            externalElementColors.Raise();
        }

        public void ShowClearColor()
        {
            var externalElementColors = new ExternalElementColorStatic(showSelection: false, showColor: true);
            // Clearing and then raising with nothing added hands over an empty set.
            externalElementColors.Clear();
            externalElementColors.Raise();
        }

        public void ShowSetColor(IEnumerable<ElementId> elementIds, Color color, bool select = false)
        {
            var externalElementColors = new ExternalElementColorStatic(
                showSelection: select, showColor: true);
            // Replaces any earlier content with this single id set in one color.
            externalElementColors.Clear();
            externalElementColors.Add(elementIds, color);
            externalElementColors.Raise();
        }

        public void ShowSetColor(IEnumerable<ElementId>[] elementIds, Color[] colors, bool select = false, bool showColor = true)
        {
            var externalElementColors = new ExternalElementColorStatic(
               showSelection: select, showColor: showColor);
            externalElementColors.Clear();
            try
            {
                // The ids at index i are paired with the color at index i. If colors is shorter,
                // the out-of-range access is caught and the loop stops, but the pairs added so far
                // are still raised. With three id sets and two colors, only the first two sets are
                // shown.
                for (int i = 0; i < elementIds.Length; i++)
                {
                    var ids = elementIds[i];
                    var color = colors[i];
                    externalElementColors.Add(ids, color);
                }
            }
            catch { }
            externalElementColors.Raise();
        }
    }
}

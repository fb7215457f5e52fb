/*
 * Edits and displays the red and green route lists kept for electrical systems. Edits go through
 * StorageElectricalSystemRoutesService and keep the two lists exclusive by removing ids from the
 * opposite list before adding them. When no ids are given, the ids currently selected in the
 * active UI document are used. When no element is given, the first circuit or switch system found
 * in the document is used. Display methods fill an ExternalElementColorStatic with id lists and
 * their colors and then call Raise on it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Resources;
using zalrator.Revit.Api.Revit;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Selection = Autodesk.Revit.UI.Selection.Selection;

namespace zalrator.WireInConduit.Revit.Services
{
    public class RoutesService
    {
        private StorageElectricalSystemRoutesService storageRoutesService = new StorageElectricalSystemRoutesService();

        /// <summary>
        /// These fixed colors are used by every ShowRedAndGreen overload, red for red lists and
        /// green for green lists.
        /// </summary>
        private Color redColor = new Color(255, 50, 50);
        private Color greenColor = new Color(50, 255, 50);

        /// <summary>
        /// Returns the first circuit or switch system in collector order, whether or not it has
        /// stored routes, and null if the document has none.
        /// </summary>
        public Element GetElement(Document document)
        {
            return storageRoutesService.SelectAll(document).FirstOrDefault();
        }

        /// <summary>
        /// The selection is read once and applied unchanged to each element in the array.
        /// </summary>
        public void AddGreenSelection(Element[] elements)
        {
            var elementIds = GetSelectedElementIds(StringTable.Text336());
            foreach (var element in elements)
            {
                // The id is removed from red before being added to green, so it never stays in
                // both lists.
                storageRoutesService.RedRemove(element, elementIds);
                storageRoutesService.GreenAdd(element, elementIds);
            }
        }
        public void AddGreen(Document document, IEnumerable<ElementId> elementIds = null, Element element = null)
        {
            if (element == null)
                element = GetElement(document);

            if (elementIds == null)
                elementIds = GetSelectedElementIds(StringTable.Text336());

            storageRoutesService.RedRemove(element, elementIds);
            storageRoutesService.GreenAdd(element, elementIds);
        }

        public void AddRedSelection(Element[] elements)
        {
            var elementIds = GetSelectedElementIds(StringTable.Text337());
            foreach (var element in elements)
            {
                storageRoutesService.GreenRemove(element, elementIds);
                storageRoutesService.RedAdd(element, elementIds);
            }
        }

        public void AddRed(Document document, IEnumerable<ElementId> elementIds = null, Element element = null)
        {
            if (element == null)
                element = GetElement(document);

            if (elementIds == null)
                elementIds = GetSelectedElementIds(StringTable.Text337());

            storageRoutesService.GreenRemove(element, elementIds);
            storageRoutesService.RedAdd(element, elementIds);
        }

        /// <summary>
        /// Returns the ids already selected in the active UI document; it does not prompt the user
        /// to pick.
        /// </summary>
        internal IEnumerable<ElementId> GetSelectedElementIds(string statusPrompt)
        {
            return RevitApplication.UIApplication.ActiveUIDocument.Selection.GetElementIds();
        }

        /// <summary>
        /// Repeats PickObjects until it throws, which happens for example when the user cancels.
        /// The catch ends the loop and the ids gathered so far are returned. Each pass appends, so
        /// an id picked in two passes appears twice.
        /// </summary>
        public IEnumerable<ElementId> SelectElements(Selection selection, string statusPrompt, Action<ElementId> afterPickElementId = null)
        {
            List<ElementId> elementIds = new List<ElementId>();
            try
            {
                while (true)
                {
                    var reference = selection.PickObjects(ObjectType.Element, statusPrompt);
                    var pickedIds = reference.Select(e => e.ElementId);
                    elementIds.AddRange(pickedIds);
                }
            }
            catch
            {

            }

            return elementIds;
        }

        public void Clear(Element element)
        {
            storageRoutesService.Reset(element);
        }

        /// <summary>
        /// Only elements that already hold stored route data are reset.
        /// </summary>
        public void Clear(Document document)
        {
            foreach (var element in storageRoutesService.Select(document))
            {
                storageRoutesService.Reset(element);
            }
        }

        public void ShowRedAndGreen(Document document)
        {
            var externalColor = new ExternalElementColorStatic(select: false, showColor: true);
            foreach (var element in storageRoutesService.Select(document))
            {
                var redElementIds = storageRoutesService.RedLoad(element);
                var greenElementIds = storageRoutesService.GreenLoad(element);
                externalColor.Add(redElementIds, redColor);
                externalColor.Add(greenElementIds, greenColor);
            }
            externalColor.Raise();
        }

        public void ShowRedAndGreen(Element element)
        {
            var externalColor = new ExternalElementColorStatic(select: false, showColor: true);

            var redElementIds = storageRoutesService.RedLoad(element);
            var greenElementIds = storageRoutesService.GreenLoad(element);
            externalColor.Clear();
            externalColor.Add(redElementIds, redColor);
            externalColor.Add(greenElementIds, greenColor);
            externalColor.Raise();
        }

        /// <summary>
        /// Collects the lists of all given elements into one color object so they are shown with a
        /// single Raise.
        /// </summary>
        public void ShowRedAndGreen(Element[] elements)
        {
            var externalColor = new ExternalElementColorStatic(select: false, showColor: true);
            externalColor.Clear();
            foreach (var element in elements)
            {
                var redElementIds = storageRoutesService.RedLoad(element);
                var greenElementIds = storageRoutesService.GreenLoad(element);
                externalColor.Add(redElementIds, redColor);
                externalColor.Add(greenElementIds, greenColor);
            }
            externalColor.Raise();
        }

        /// <summary>
        /// Raises with no ids added after Clear.
        /// </summary>
        public void ShowClearColor()
        {
            var externalColor = new ExternalElementColorStatic(select: false, showColor: true);
            externalColor.Clear();
            externalColor.Raise();
        }

        public void ShowSetColor(IEnumerable<ElementId> elementIds, Color color, bool select = false)
        {
            var externalColor = new ExternalElementColorStatic(select: select, showColor: true);
            externalColor.Clear();
            externalColor.Add(elementIds, color);
            externalColor.Raise();
        }

        /// <summary>
        /// elementIds and colors are parallel arrays paired by index. If colors is shorter, the
        /// indexing error is swallowed and the pairs already added are still raised. For example, 3
        /// id sets with 2 colors color the first two sets.
        /// </summary>
        public void ShowSetColor(IEnumerable<ElementId>[] elementIds, Color[] colors, bool select = false, bool showColor = true)
        {
            var externalColor = new ExternalElementColorStatic(select: select, showColor: showColor);
            externalColor.Clear();
            try
            {
                for (int i = 0; i < elementIds.Length; i++)
                {
                    var elementIdsArray = elementIds[i];
                    var color = colors[i];

                    externalColor.Add(elementIdsArray, color);
                }
            }
            catch
            {
            }
            externalColor.Raise();
        }
    }
}

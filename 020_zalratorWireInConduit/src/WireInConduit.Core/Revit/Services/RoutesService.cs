/*
 * Edits and displays red and green route lists kept on electrical circuit and switch system
 * elements. Add operations take an id list, defaulting to the active UI selection, and hand it to
 * StorageElectricalSystemRoutesService. That service first removes the ids from the opposite
 * colour and then adds them, so an id ends up in at most one list per element. Show methods read
 * the stored lists, load them into an ExternalElementColorStatic object with the fixed RED and
 * GREEN colours, and call Raise once.
 */
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;

namespace zalrator.WireInConduit.Revit.Services
{
    public class RoutesService
    {
        /// <summary>
        /// Every read and write of route lists goes through this instance.
        /// </summary>
        private StorageElectricalSystemRoutesService storageService = new StorageElectricalSystemRoutesService();
        private readonly Color RED = new Color(255, 50, 50);
        private readonly Color GREEN = new Color(50, 255, 50);
        /// <summary>
        /// Takes the first circuit or switch system found in the document, whether or not it has
        /// stored routes. Returns null if there is none.
        /// </summary>
        public Element GetElement(Document document)
        {
            return storageService.SelectAll(document).FirstOrDefault();
        }

        /// <summary>
        /// The selection is read once, and the same ids are applied to every element.
        /// </summary>
        public void AddGreenSelection(Element[] elements)
        {
            var elementIds = SelectElements("Select Green Elements");
            foreach (var element in elements)
            {
                storageService.RedRemove(element, elementIds);
                storageService.GreenAdd(element, elementIds);
            }
        }

        /// <summary>
        /// element defaults to the document's first circuit or switch system, and elementIds
        /// defaults to the current selection. Removing from red before adding to green moves an id
        /// between colours instead of duplicating it.
        /// </summary>
        public void AddGreen(Document document, IEnumerable<ElementId> elementIds = null, Element element = null)
        {
            if (element == null)
                element = GetElement(document);

            if (elementIds == null)
                elementIds = SelectElements("Select Green Elements");

            storageService.RedRemove(element, elementIds);
            storageService.GreenAdd(element, elementIds);
        }

        public void AddRedSelection(Element[] elements)
        {
            var elementIds = SelectElements("Select Red Elements");
            foreach (var element in elements)
            {
                storageService.GreenRemove(element, elementIds);
                storageService.RedAdd(element, elementIds);
            }
        }

        /// <summary>
        /// Red counterpart of AddGreen, with the same defaults. Here ids leave the green list
        /// before joining the red one.
        /// </summary>
        public void AddRed(Document document, IEnumerable<ElementId> elementIds = null, Element element = null)
        {
            if (element == null)
                element = GetElement(document);


            if (elementIds == null)
                elementIds = SelectElements("Select Red Elements");

            storageService.GreenRemove(element, elementIds);
            storageService.RedAdd(element, elementIds);
        }
        /// <summary>
        /// Returns the ids of the elements already selected in the active UI document.
        /// </summary>
        internal IEnumerable<ElementId> SelectElements(string statusPrompt)
        {
            return RevitApplication.UIApplication.ActiveUIDocument.Selection.GetElementIds();
        }
        /// <summary>
        /// Calls PickObjects repeatedly and accumulates the ids until a call throws, for example
        /// when the user cancels. The catch then ends the loop and returns what was gathered.
        /// Picking 3 elements, then 2, then cancelling returns 5 ids, and repeats are kept.
        /// </summary>
        public IEnumerable<ElementId> SelectElements(Autodesk.Revit.UI.Selection.Selection selection, string statusPrompt, Action<ElementId> afterPickElementId = null)
        {
            var elementIds = new List<ElementId>();
            try
            {
                while (true)
                {
                    var references = selection.PickObjects(ObjectType.Element, statusPrompt)
                        .Select(e => e.ElementId);

                    elementIds.AddRange(references);
                }
            }
            catch { }
            return elementIds;
        }

        public void Clear(Element element)
        {
            storageService.Reset(element);
        }
        /// <summary>
        /// Only elements that already hold a route record are reset.
        /// </summary>
        public void Clear(Document document)
        {
            var elements = storageService.Select(document);
            foreach (var element in elements)
                storageService.Reset(element);
        }

        /// <summary>
        /// Collects the red and green ids of every circuit or system that has a record into one
        /// color object, then raises it once.
        /// </summary>
        public void ShowRedAndGreen(Document document)
        {
            var external = new ExternalElementColorStatic(false);

            var elements = storageService.Select(document);
            foreach (var element in elements)
            {
                var red = storageService.RedLoad(element);
                var green = storageService.GreenLoad(element);

                external.Add(red, RED);
                external.Add(green, GREEN);
            }
            external.Raise();
        }

        /// <summary>
        /// Clear runs before the additions, so only this element's routes are in the color object
        /// when it is raised.
        /// </summary>
        public void ShowRedAndGreen(Element element)
        {
            var external = new ExternalElementColorStatic(false);

            var red = storageService.RedLoad(element);
            var green = storageService.GreenLoad(element);

            external.Clear();
            external.Add(red, RED);
            external.Add(green, GREEN);
            external.Raise();
        }

        /// <summary>
        /// Cleared once before the loop, so the routes of all given elements are combined into a
        /// single Raise.
        /// </summary>
        public void ShowRedAndGreen(Element[] elements)
        {
            var external = new ExternalElementColorStatic(false);
            external.Clear();
            foreach (var element in elements)
            {
                var red = storageService.RedLoad(element);
                var green = storageService.GreenLoad(element);

                external.Add(red, RED);
                external.Add(green, GREEN);
            }
            external.Raise();
        }

        /// <summary>
        /// Raises with nothing added.
        /// </summary>
        public void ShowClearColor()
        {
            var external = new ExternalElementColorStatic(false);
            external.Clear();
            external.Raise();
        }

        public void ShowSetColor(IEnumerable<ElementId> elementIds, Color color, bool select = false)
        {
            var external = new ExternalElementColorStatic(select);
            external.Clear();
            external.Add(elementIds, color);
            external.Raise();
        }

        /// <summary>
        /// Pairs elementIds[i] with colors[i]. If colors is shorter, the index exception is caught
        /// and the pairs already added are still raised. For example, 3 id sets with 2 colours adds
        /// the first two sets only.
        /// </summary>
        public void ShowSetColor(IEnumerable<ElementId>[] elementIds, Color[] colors, bool select = false, bool showColor = true)
        {
            var external = new ExternalElementColorStatic(select, showColor);
            external.Clear();
            try
            {
                for (int i = 0; i < elementIds.Length; i++)
                {
                    var red = elementIds[i];
                    var color = colors[i];
                    external.Add(red, color);
                }
            }
            catch { }
            external.Raise();
        }
    }
}

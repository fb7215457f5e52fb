/*
 * Resolves the elements a command should work on: the current selection, or, when nothing is
 * selected, a rectangle the user drags, which then becomes the selection. Each selected family
 * instance then adds its direct subcomponents and its parent component, and repeated ids are
 * dropped.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Services
{
    public class SelectionService
    {
        public IEnumerable<ElementId> GetElementIds(UIDocument uidoc, bool addSubComponents = false)
        {
            var elements = GetElements(uidoc, addSubComponents);
            return elements.Select(e => e.Id);
        }

        public IEnumerable<Element> GetElements(UIDocument uidoc, bool addSubComponents = false)
        {
            var document = uidoc.Document;
            var selection = uidoc.Selection;

            ICollection<ElementId> elementIds = selection.GetElementIds();
            if (elementIds.Count == 0)
            {
                try
                {
                    // PickElementsByRectangle
                    elementIds = selection.PickElementsByRectangle().Select(e => e.Id).ToList();
                    // Cancelling the rectangle pick throws; the empty catch swallows it, so the
                    // result is simply empty.
                    selection.SetElementIds(elementIds);
                }
                catch { }
            }
            var elements = elementIds.Select(id => document.GetElement(id));
            elements = SelectSubComponents(document, elements.ToList());
            // DistinctBy keeps the first occurrence, so the selected elements keep their place
            // ahead of any sub- or supercomponents that were added.
            return elements.DistinctBy(e => e.Id);
        }

        private IEnumerable<Element> SelectSubComponents(Document document, IEnumerable<Element> elements)
        {
            var list = new List<Element>();
            list.AddRange(elements);
            // The loop expands only the original elements, so subcomponents nested two or more
            // levels deep are not reached.
            foreach (var element in elements.ToList())
            {
                if (element is FamilyInstance familyInstance)
                {
                    list.AddRange(familyInstance.GetSubComponentIds().Select(id => document.GetElement(id)));
                    var superComponent = familyInstance.SuperComponent;
                    if (superComponent is not null)
                    {
                        list.Add(superComponent);
                    }
                }
            }
            return list;
        }
    }
}

// Part of the stand-in for Autodesk Revit: elements hidden in a view (Hide in View > Elements).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class View
    {
        readonly HashSet<ElementId> hiddenElements = new HashSet<ElementId>();

        internal bool IsElementHidden(ElementId elementId) => hiddenElements.Contains(elementId);

        public void HideElements(ICollection<ElementId> elementIds) => SetHidden(elementIds, true);

        public void UnhideElements(ICollection<ElementId> elementIds) => SetHidden(elementIds, false);

        void SetHidden(ICollection<ElementId> elementIds, bool hide)
        {
            Document?.EnsureModifiable();
            var changed = new List<ElementId>();
            foreach (var id in elementIds)
                if (hide ? hiddenElements.Add(id) : hiddenElements.Remove(id)) changed.Add(id);
            Document?.Record(() => { foreach (var id in changed) if (hide) hiddenElements.Remove(id); else hiddenElements.Add(id); });
            Document?.Modified(this);
        }
    }

    public partial class Element
    {
        public bool IsHidden(View view) => view.IsElementHidden(Id);
    }
}

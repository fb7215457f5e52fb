using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace zalrator.ElectricalUtils.Selections
{
    /// <summary>
    /// Allows only the elements of the given ids.
    /// </summary>
    public class SelectionElementFilter : ISelectionFilter
    {
        private readonly ICollection<ElementId> elementIds;

        public SelectionElementFilter(ICollection<ElementId> elementIds)
        {
            this.elementIds = elementIds;
        }

        public bool AllowElement(Element elem) => elementIds.Contains(elem.Id);

        public bool AllowReference(Reference reference, XYZ position) => false;
    }
}

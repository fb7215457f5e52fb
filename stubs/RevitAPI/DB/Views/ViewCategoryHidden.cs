// Part of the stand-in for Autodesk Revit: categories hidden in a view.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class View
    {
        readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            Document.EnsureModifiable();
            var was = hiddenCategories.Contains(categoryId);
            if (hide) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId);
            Document.Record(() => { if (was) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId); });
            Document.Modified(this);
        }
    }
}

// Part of the stand-in for Autodesk Revit: the document's default family type of each category.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        readonly Dictionary<ElementId, ElementId> defaultFamilyTypes = new Dictionary<ElementId, ElementId>();

        public ElementId GetDefaultFamilyTypeId(ElementId familyCategoryId) =>
            defaultFamilyTypes.TryGetValue(familyCategoryId, out var id) && GetElement(id) != null ? id : ElementId.InvalidElementId;

        public void SetDefaultFamilyTypeId(ElementId familyCategoryId, ElementId familyTypeId)
        {
            EnsureModifiable();
            var had = defaultFamilyTypes.TryGetValue(familyCategoryId, out var old);
            defaultFamilyTypes[familyCategoryId] = familyTypeId;
            Record(() => { if (had) defaultFamilyTypes[familyCategoryId] = old; else defaultFamilyTypes.Remove(familyCategoryId); });
        }
    }
}

// Part of the stand-in for Autodesk Revit: collecting the elements that a view owns (tags, annotations, detail items).
namespace Autodesk.Revit.DB
{
    public partial class FilteredElementCollector
    {
        public FilteredElementCollector OwnedByView(ElementId viewId) => Where(e => e.OwnerViewId == viewId);
    }
}

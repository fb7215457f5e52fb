// Part of the stand-in for Autodesk Revit: dependent views (a view is its own primary view here, none is dependent).
namespace Autodesk.Revit.DB
{
    public partial class View
    {
        public ElementId GetPrimaryViewId() => ElementId.InvalidElementId;
    }
}

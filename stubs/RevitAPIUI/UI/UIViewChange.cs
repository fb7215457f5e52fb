// Part of the stand-in for Autodesk Revit: changing the active view and closing a view's window. The stand-in has one
// window, on the active view: a requested view becomes the active one, and that last window cannot be closed.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public void RequestViewChange(View view) { ActiveView = view; }
    }

    public partial class UIView
    {
        public void Close() => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The last open view cannot be closed.");
    }
}

// Part of the stand-in for Autodesk Revit: asking for another view (the stand-in's one window shows it at once) and
// closing a view's window (the stand-in's only window cannot be closed).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        public void Close() => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The last open view cannot be closed.");
    }

    public partial class UIDocument
    {
        public void RequestViewChange(View view) => Document.ActiveView = view;
    }
}

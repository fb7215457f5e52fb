// Part of the stand-in for Autodesk Revit: closing a view window and asking for another active view.
namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        /// <summary>Closes the window: its document has no active view left when it showed the active one.</summary>
        public void Close() { if (view.Document.ActiveView?.Id == ViewId) view.Document.ActiveView = null; }
    }

    public partial class UIDocument
    {
        public void RequestViewChange(Autodesk.Revit.DB.View view) { Document.ActiveView = view; }
    }
}

// Part of the stand-in for Autodesk Revit: the open view windows of a document (the stand-in shows one: the active view).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        readonly Document document;

        internal UIView(Document document, ElementId viewId) { this.document = document; ViewId = viewId; }

        public ElementId ViewId { get; }

        /// <summary>Closes the window: the document has no active view left when it was the active one.</summary>
        public void Close() { if (document.ActiveView?.Id == ViewId) document.ActiveView = null; }
    }

    public partial class UIDocument
    {
        public IList<UIView> GetOpenUIViews() =>
            Document.ActiveView == null ? new List<UIView>() : new List<UIView> { new UIView(Document, Document.ActiveView.Id) };

        public void RequestViewChange(View view) { Document.ActiveView = view; }
    }
}

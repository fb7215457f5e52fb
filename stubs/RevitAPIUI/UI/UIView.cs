// Part of the stand-in for Autodesk Revit: the open view windows of a UI document. The active view is always open;
// RequestViewChange opens a view and makes it active, UIView.Close closes one. No window is on a screen: a view's window
// rectangle is empty and its zoom corners are the corners of its crop box.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        readonly Document document;
        internal UIView(Document document, ElementId viewId) { this.document = document; ViewId = viewId; }

        public ElementId ViewId { get; }

        public Rectangle GetWindowRectangle() => new Rectangle(0, 0, 0, 0);

        public IList<XYZ> GetZoomCorners()
        {
            var box = ((View)document.GetElement(ViewId)).CropBox;
            return new List<XYZ> { box.Transform.OfPoint(box.Min), box.Transform.OfPoint(box.Max) };
        }

        public void Close()
        {
            if (UIHost.OpenViews.TryGetValue(document, out var open)) open.Remove(ViewId);
            if (document.ActiveView?.Id == ViewId)
                document.ActiveView = UIHost.OpenViews.TryGetValue(document, out open) && open.Count > 0 ? (View)document.GetElement(open.Last()) : document.ActiveView;
        }
    }

    public partial class UIDocument
    {
        public IList<UIView> GetOpenUIViews()
        {
            var ids = UIHost.OpenViews.TryGetValue(Document, out var open) ? open.ToList() : new List<ElementId>();
            if (Document.ActiveView != null && !ids.Contains(Document.ActiveView.Id)) ids.Insert(0, Document.ActiveView.Id);
            return ids.Select(id => new UIView(Document, id)).ToList();
        }

        public void RequestViewChange(View view)
        {
            if (!UIHost.OpenViews.TryGetValue(Document, out var open)) UIHost.OpenViews[Document] = open = new List<ElementId>();
            if (Document.ActiveView != null && !open.Contains(Document.ActiveView.Id)) open.Add(Document.ActiveView.Id);
            if (!open.Contains(view.Id)) open.Add(view.Id);
            Document.ActiveView = view;
        }
    }

    internal static partial class UIHost
    {
        /// <summary>The stand-in's own: the views opened in each document besides the active one.</summary>
        internal static readonly Dictionary<Document, List<ElementId>> OpenViews = new Dictionary<Document, List<ElementId>>();
    }
}

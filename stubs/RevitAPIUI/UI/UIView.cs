// Part of the stand-in for Autodesk Revit: the open view windows (the stand-in opens one window, on the active view).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIView
    {
        readonly View view;
        internal UIView(View view) { this.view = view; }

        public ElementId ViewId => view.Id;

        /// <summary>The stand-in's window of the view fills a 1920 x 1080 screen.</summary>
        public Rectangle GetWindowRectangle() => new Rectangle(0, 0, 1920, 1080);

        /// <summary>The corners of the shown area in model coordinates: those of the view's crop box.</summary>
        public IList<XYZ> GetZoomCorners()
        {
            var box = view.CropBox;
            return new List<XYZ> { box.Transform.OfPoint(box.Min), box.Transform.OfPoint(box.Max) };
        }
    }

    public partial class UIDocument
    {
        public IList<UIView> GetOpenUIViews() =>
            Document.ActiveView == null ? new List<UIView>() : new List<UIView> { new UIView(Document.ActiveView) };
    }
}

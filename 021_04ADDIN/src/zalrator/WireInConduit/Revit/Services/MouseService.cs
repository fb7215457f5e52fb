/*
 * Reads the Windows cursor position and relates it to the Revit view that is currently active. It
 * does this by matching the active view to its open UIView and scaling the cursor into fractions
 * of that view's window rectangle. IsMouseInView checks whether both fractions fall within 0 to 1.
 * GetMouse maps the same fractions onto the view's zoom corners to get a model-space point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Mouse Service
    /// </summary>
    public class MouseService
    {
        /// <summary>
        /// Get Active UI View
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        private UIView GetActiveUiView(UIDocument uidoc)
        {
            var view = uidoc.Document.ActiveView;
            var uiview = uidoc.GetOpenUIViews();
            UIView result = null;
            foreach (var uv in uiview)
            {
                // Returns null when no open UIView shows the active view, and callers then fail
                // inside their try blocks.
                if (uv.ViewId.Equals(view.Id))
                {
                    result = uv;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Check if mouse is in UIView
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        public Boolean IsMouseInView(UIDocument uidoc)
        {
            try
            {
                var uiview = GetActiveUiView(uidoc);

                var rect = uiview.GetWindowRectangle();

                var position = System.Windows.Forms.Cursor.Position;

                var xPos = (Double)(position.X - rect.Left) / (rect.Right - rect.Left);
                // Screen Y grows downward, so Bottom is larger than Top, and yPos is 0 at the
                // bottom edge and 1 at the top. For Left 100, Right 300, Bottom 500, Top 300 and a
                // cursor at (150, 450), both fractions are 0.25.
                var yPos = (Double)(position.Y - rect.Bottom) / (rect.Top - rect.Bottom);

                if (xPos > 1 || yPos > 1 || xPos < 0 || yPos < 0)
                    return false;

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Get Mouse location in UIDocument
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        public XYZ GetMouse(UIDocument uidoc)
        {
            // This line sits outside the try, so a null uidoc throws instead of returning the
            // origin.
            var document = uidoc.Document;

            try
            {
                var uiview = GetActiveUiView(uidoc);

                var rect = uiview.GetWindowRectangle();

                var position = System.Windows.Forms.Cursor.Position;

                var xPos = (Double)(position.X - rect.Left) / (rect.Right - rect.Left);
                var yPos = (Double)(position.Y - rect.Bottom) / (rect.Top - rect.Bottom);

                var cor = uiview.GetZoomCorners();

                // The first zoom corner is treated as the bottom-left origin, which matches yPos
                // being measured from the bottom.
                var origin = cor[0];
                var diff = cor[1] - origin;

                var view = document.ActiveView;
                var viewDir = view.ViewDirection;
                var upDir = view.UpDirection;
                // Up crossed with the view direction gives the screen's rightward axis, for
                // example (0,1,0) × (0,0,1) = (1,0,0) in a plan view.
                var sideDir = upDir.CrossProduct(viewDir);

                // The corner diagonal is projected onto the up and side axes and scaled by the
                // cursor fractions, which places the point within the visible rectangle.
                var _origin = origin + (upDir * yPos * diff.DotProduct(upDir)) + (sideDir * xPos * diff.DotProduct(sideDir));
                return _origin;
            }
            catch (Exception) { };

            // Any failure returns (0,0,0), which looks the same as a real point at the origin.
            return new XYZ();
        }
    }
}

/*
 * Maps the screen cursor onto the active Revit view. GetUIView finds the open UIView showing the
 * document's active view, and both public methods turn the cursor position into fractions of that
 * view's window rectangle. IsMouseInView checks that both fractions lie in 0..1, while GetMouse
 * scales them across the view's zoom corners to get a model point. Any exception, including having
 * no matching UIView, is swallowed and gives false or a zero XYZ.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// MouseService
    /// </summary>
    public class MouseService
    {
        private UIView GetUIView(UIDocument uidoc)
        {
            View view = uidoc.Document.ActiveView;
            var uiViews = uidoc.GetOpenUIViews();
            UIView uiView = null;
            // Returns null when no open UIView has the active view's id, and the callers then fail
            // inside their try blocks.
            foreach (UIView uv in uiViews)
            {
                if (uv.ViewId.Equals(view.Id))
                {
                    uiView = uv;
                    break;
                }
            }
            return uiView;
        }

        /// <summary>
        /// Check if is Mouse In View
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        public bool IsMouseInView(UIDocument uidoc)
        {
            try
            {
                var uiView = GetUIView(uidoc);
                var rectangle = uiView.GetWindowRectangle();
                Point mousePoint = Cursor.Position;
                double unitX = (double)(mousePoint.X - rectangle.Left) / (double)(rectangle.Right - rectangle.Left);
                // Screen Y grows downward, so Bottom is larger than Top and unitY runs from 0 at
                // the bottom edge to 1 at the top; for example, Top 50, Bottom 250 and cursor 200
                // give 0.25.
                double unitY = (double)(mousePoint.Y - rectangle.Bottom) / (double)(rectangle.Top - rectangle.Bottom);
                return unitX <= 1 && unitY <= 1 &&
                       unitX >= 0 && unitY >= 0;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Get XYZ from Mouse Position
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        public XYZ GetMouse(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            try
            {
                var uiView = GetUIView(uidoc);
                var rectangle = uiView.GetWindowRectangle();
                Point mousePoint = Cursor.Position;

                double unitX = (double)(mousePoint.X - rectangle.Left) / (double)(rectangle.Right - rectangle.Left);
                double unitY = (double)(mousePoint.Y - rectangle.Bottom) / (double)(rectangle.Top - rectangle.Bottom);

                var crop = uiView.GetZoomCorners();
                XYZ P0 = crop[0];
                XYZ PCrop = crop[1] - P0;
                View v = doc.ActiveView;
                XYZ viewDirection = v.ViewDirection;
                XYZ upDirection = v.UpDirection;
                XYZ viewPlaneX = upDirection.CrossProduct(viewDirection);
                // Starts at the first zoom corner and adds each cursor fraction of the
                // corner-to-corner span, measured along the up direction and along up × view
                // direction as the horizontal axis.
                return P0 + upDirection * unitY * PCrop.DotProduct(upDirection) + viewPlaneX * unitX * PCrop.DotProduct(viewPlaneX);
            }
            catch (Exception)
            {
            }
            return new XYZ();
        }
    }
}

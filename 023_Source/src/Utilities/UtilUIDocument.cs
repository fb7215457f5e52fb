/*
 * Relates the mouse cursor to an open Revit view. A private lookup finds the UIView shown for a
 * view, the active one by default. The public helpers turn the cursor's screen position into
 * fractions of that window and then into model coordinates. Any failure, including a view with no
 * open window, falls back to false or to the origin.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Point = System.Drawing.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using Wind = System.Windows.Forms;

namespace CircuitParameterHelpers
{
    internal static class UIDocumentExtensions
    {
        private static UIView GetUIView(UIDocument uidoc, View view = null)
        {
            Document document = uidoc.Document;
            view = view ?? document.ActiveView;

            IList<UIView> uiViews = uidoc.GetOpenUIViews();
            UIView result = null;
            foreach (UIView uiView in uiViews)
            {
                if (uiView.ViewId.Equals(view.Id))
                {
                    result = uiView;
                    break;
                }
            }

            // Null when the view has no open window.
            return result;
        }
        public static bool IsCursorInView(this UIDocument uidoc, View view = null)
        {
            try
            {
                Rectangle rectangle = GetUIView(uidoc, view).GetWindowRectangle();
                Point cursor = Wind.Cursor.Position;
                // Gives the cursor's position as fractions of the window. With Left 100, Right 300
                // and cursor X 150, x = 0.25. y is measured from Bottom, so the bottom edge is 0
                // and the top edge is 1.
                double x = (double)(cursor.X - rectangle.Left) / (double)(rectangle.Right - rectangle.Left);
                double y = (double)(cursor.Y - rectangle.Bottom) / (double)(rectangle.Top - rectangle.Bottom);
                return !(x > 1.0) && !(y > 1.0) && !(x < 0.0) && !(y < 0.0);
            }
            catch { }
            return false;
        }
        public static XYZ GetCursorWorldPoint(this UIDocument uidoc, View view = null)
        {
            Document document = uidoc.Document;
            try
            {
                view = view ?? document.ActiveView;
                UIView uiView = GetUIView(uidoc, view);
                Rectangle rectangle = uiView.GetWindowRectangle();
                Point cursor = Wind.Cursor.Position;
                double x = (double)(cursor.X - rectangle.Left) / (double)(rectangle.Right - rectangle.Left);
                double y = (double)(cursor.Y - rectangle.Bottom) / (double)(rectangle.Top - rectangle.Bottom);
                // The zoom corners are the view's lower-left and upper-right model points.
                // Projecting their diagonal onto the up and right directions gives the visible
                // height and width, which y and x scale from the lower-left corner.
                IList<XYZ> corners = uiView.GetZoomCorners();
                XYZ origin = corners[0];
                XYZ diagonal = corners[1] - origin;
                XYZ viewDirection = view.ViewDirection;
                XYZ upDirection = view.UpDirection;
                XYZ rightDirection = upDirection.CrossProduct(viewDirection);
                return origin + (upDirection * y * diagonal.DotProduct(upDirection)) + (rightDirection * x * diagonal.DotProduct(rightDirection));
            }
            catch (System.Exception) { }
            return new XYZ();
        }
    }
}

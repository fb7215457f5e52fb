using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.UI.Drawing
{
    /// <summary>
    /// Images from System.Drawing resources.
    /// </summary>
    public static class BitmapDrawingExtension
    {
        public static BitmapSource GetBitmapSource(this System.Drawing.Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}

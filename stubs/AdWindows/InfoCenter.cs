// Part of the stand-in for Autodesk Revit: the InfoCenter balloon (its category and title go to standard output)
// and the main window handle (the stand-in has no window: IntPtr.Zero).
using System;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static IntPtr ApplicationWindow => IntPtr.Zero;

        public static InfoCenterPaletteManager InfoCenterPaletteManager { get; } = new InfoCenterPaletteManager();
    }

    public partial class InfoCenterPaletteManager
    {
        internal InfoCenterPaletteManager() { }

        public void ShowBalloon(ResultItem resultItem)
        {
            Console.WriteLine($"[Balloon] {resultItem.Category}: {resultItem.Title}{(resultItem.Uri == null ? "" : " " + resultItem.Uri)}");
        }
    }
}

namespace Autodesk.Internal.InfoCenter
{
    public partial class ResultItem
    {
        public string Category { get; set; }
        public string Title { get; set; }
        public bool IsFavorite { get; set; }
        public Uri Uri { get; set; }
    }
}

// Part of the stand-in for Autodesk Revit: the UI theme (Revit 2024+), kept for the session.
namespace Autodesk.Revit.UI
{
    public enum UITheme { Light, Dark }

    public static partial class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}

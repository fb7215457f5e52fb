// Part of the stand-in for Autodesk Revit: whether Revit's main window is the active application (the host always is).
namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static bool IsApplicationActive => true;
    }
}

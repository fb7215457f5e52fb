// Part of the stand-in for Autodesk Revit: AdWindows' component manager (the parts add the ribbon members they call).
namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
    }
}

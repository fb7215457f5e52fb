// Part of the stand-in for Autodesk Revit: Revit's ribbon control, which is AdWindows' ribbon (ComponentManager.Ribbon)
// (the stand-in shows no ribbon window; it finds and executes items).
namespace UIFramework
{
    public partial class RevitRibbonControl : Autodesk.Windows.RibbonControl
    {
        RevitRibbonControl() { }

        public static RevitRibbonControl RibbonControl { get; } = new RevitRibbonControl();
    }
}

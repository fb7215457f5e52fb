// Part of the stand-in for Autodesk Revit: Revit's ribbon control (the stand-in shows no ribbon window; it finds and executes items).
namespace UIFramework
{
    public partial class RevitRibbonControl : System.Windows.Threading.DispatcherObject
    {
        RevitRibbonControl() { }

        public static RevitRibbonControl RibbonControl { get; } = new RevitRibbonControl();
    }
}

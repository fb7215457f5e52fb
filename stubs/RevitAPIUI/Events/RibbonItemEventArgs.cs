// Part of the stand-in for Autodesk Revit: the event arguments of ribbon items; their Application is the running UIApplication.
namespace Autodesk.Revit.UI.Events
{
    public partial class RibbonItemEventArgs : RevitAPIEventArgs
    {
        public RibbonItemEventArgs() { }
        public UIApplication Application => UIHost.UIApplication;
    }
}

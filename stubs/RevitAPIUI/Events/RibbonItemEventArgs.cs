// Part of the stand-in for Autodesk Revit: the arguments of a ribbon item's event, which reach the running session.
namespace Autodesk.Revit.UI.Events
{
    public partial class RibbonItemEventArgs : RevitAPIEventArgs
    {
        public RibbonItemEventArgs() { }

        public UIApplication Application => UIHost.UIApplication;
    }
}

// Part of the stand-in for Autodesk Revit: the ribbon's last active context (its edit mode names the editing mode Revit
// is in, e.g. group editing). The stand-in has no ribbon control, so nothing reaches it.
namespace UIFramework
{
    public partial class RevitRibbonControl
    {
        public RibbonContext LastActiveContext { get; } = new RibbonContext();
    }

    public partial class RibbonContext
    {
        public string strEditMode = string.Empty;
    }
}

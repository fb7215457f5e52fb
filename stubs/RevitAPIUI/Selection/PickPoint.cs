// Part of the stand-in for Autodesk Revit: picking a point; the host answers no point picks, so the pick is cancelled.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        public XYZ PickPoint() => PickPoint("");
        public XYZ PickPoint(string statusPrompt) => throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
    }
}

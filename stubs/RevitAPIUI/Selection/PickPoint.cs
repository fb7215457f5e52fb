// Part of the stand-in for Autodesk Revit: picking a point; the host's --point answers the next point picks, and
// without one the pick is cancelled.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        public XYZ PickPoint() => PickPoint("");
        public XYZ PickPoint(string statusPrompt)
        {
            if (UIHost.Points.Count > 0) return UIHost.Points.Dequeue();
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }
    }
}

namespace Autodesk.Revit.UI
{
    internal static partial class UIHost
    {
        internal static readonly Queue<XYZ> Points = new Queue<XYZ>();
    }
}

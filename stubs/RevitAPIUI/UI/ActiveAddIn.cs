// Part of the stand-in for Autodesk Revit: the add-in that Revit is calling (its ClientId), set by the host around OnStartup.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    internal static partial class UIHost
    {
        internal static AddInId ActiveAddInId;
    }
}

// Part of the stand-in for Autodesk Revit: AdWindows' ComponentManager.PropertyChanged (Revit raises it with
// "ActiveDocument" when another document becomes active; the host's stand-in has no document switch, so it is never raised).
using System.ComponentModel;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
#pragma warning disable CS0067
        public static event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CS0067
    }
}

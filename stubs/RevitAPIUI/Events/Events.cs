// Part of the stand-in for Autodesk Revit: the UI events.
using System;

namespace Autodesk.Revit.UI.Events
{
    public partial class RevitAPIEventArgs : EventArgs { }

    public partial class IdlingEventArgs : RevitAPIEventArgs
    {
    }
}

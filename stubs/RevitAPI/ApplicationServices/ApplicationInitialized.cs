// Part of the stand-in for Autodesk Revit: ApplicationInitialized, raised once by the host after the add-ins started.
using System;

namespace Autodesk.Revit.DB.Events
{
    public partial class ApplicationInitializedEventArgs : EventArgs
    {
        internal ApplicationInitializedEventArgs() { }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        internal event EventHandler<Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>The stand-in's own: the host says that Revit has started.</summary>
        internal void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(this, new Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs());
    }

    public partial class ControlledApplication
    {
        public event EventHandler<Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs> ApplicationInitialized
        {
            add => Application.ApplicationInitialized += value;
            remove => Application.ApplicationInitialized -= value;
        }
    }
}

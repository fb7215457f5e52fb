// Part of the stand-in for Autodesk Revit: external events; the host runs a raised event at its next Idling.
using System;

namespace Autodesk.Revit.UI
{
    public enum ExternalEventRequest { Accepted, Pending, Denied }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public partial class ExternalEvent : IDisposable
    {
        readonly IExternalEventHandler handler;
        bool disposed;

        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public bool IsPending => UIHost.Pending.Contains(this);

        public ExternalEventRequest Raise()
        {
            if (disposed) return ExternalEventRequest.Denied;
            if (IsPending) return ExternalEventRequest.Pending;
            UIHost.Pending.Add(this);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose() { disposed = true; UIHost.Pending.Remove(this); }

        internal void Run(UIApplication application) => handler.Execute(application);
    }
}

/*
 * Base class for Revit external-event handlers. The constructor registers the handler, Raise
 * queues it, and when Revit calls Execute(UIApplication) the application is stored before the
 * subclass's parameterless Execute runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents.Base
{
    public abstract class ExternalEventBase : IExternalEventHandler
    {
        public UIApplication uiapp { get; private set; }
        ExternalEvent externalEvent { get; set; }
        public ExternalEventBase()
        {
            externalEvent = ExternalEvent.Create(this);
        }
        public void Execute(UIApplication app)
        {
            this.uiapp = app;
            Execute();
        }


        public string GetName()
        {
            return GetType().Name;
        }

        public void Raise()
        {
            externalEvent.Raise();
        }

        public UIApplication GetUIApplication()
        {
            return this.uiapp;
        }

        /// <summary>
        /// Valid only after Revit has called Execute, because uiapp is unset before that.
        /// </summary>
        public Document GetDocument()
        {
            return this.uiapp.ActiveUIDocument.Document;
        }

        public abstract void Execute();
    }
}

/*
 * External-event handler that runs WireTypes.Commit on Revit's API thread inside a "Wire
 * Configuration" transaction, so any document changes Commit makes happen in an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Models;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalWireType : IExternalEventHandler
    {

        UIApplication uiapp;
        ExternalEvent externalEvent;

        public ExternalWireType()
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

        public WireTypeViewModel WireTypes { get; set; }

        public void Execute()
        {
            // Until a view model is assigned, raising the event does nothing and no transaction is
            // opened.
            if (WireTypes == null)
                return;
            
            var document = uiapp.ActiveUIDocument.Document;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Wire Configuration");
                WireTypes.Commit();
                transaction.Commit();
            }
        }
    }
}

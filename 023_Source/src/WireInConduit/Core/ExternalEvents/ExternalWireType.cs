/*
 * Applies pending wire type edits from a view model inside a Revit transaction, triggered through
 * an external event; callers set WireTypes, then call Raise.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleStorage;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Properties;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents {
    public class ExternalWireType : IExternalEventHandler {
        private UIApplication m_uiapp;
        private ExternalEvent m_ExternalEvent;

        public ExternalWireType() {
            m_ExternalEvent = ExternalEvent.Create(this);
        }

        public void Execute(UIApplication app) {
            this.m_uiapp = app;
            Execute();
        }

        public string GetName() => GetType().Name;

        public void Raise() {
            m_ExternalEvent.Raise();
        }

        public WireTypeViewModel WireTypes { get; set; }

        public void Execute() {
            // Without a view model there is nothing to commit, so no transaction is started.
            if(WireTypes == null) return;

            var doc = this.m_uiapp.ActiveUIDocument.Document;
            Transaction transaction = new Transaction(doc);
            transaction.Start(Language.WireType);

            // Commit on the view model runs between the transaction's Start and Commit, so any
            // document changes it makes form one undoable step named from the language resources.
            WireTypes.Commit();

            transaction.Commit();
        }
    }
}

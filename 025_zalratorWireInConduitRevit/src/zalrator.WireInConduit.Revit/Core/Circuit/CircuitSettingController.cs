/*
 * Opens a dialog for editing the active project's power circuits, and keeps or discards every
 * change made there as one undo step. Execute leaves family documents alone, checks the Api gate
 * and makes sure electrical settings are enabled before ExecuteDataSettingUI runs.
 * ExecuteDataSettingUI updates schedule parameters and protection factors, fills in missing wire
 * types and wraps each circuit in a model tied to the open transaction, then shows
 * CircuitSettingView. The dialog result decides whether the transaction and its enclosing group
 * are kept or rolled back, and a rollback also undoes the earlier updates.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Core.Diagram;
using zalrator.WireInConduit.Revit.Core.SharedSetting;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Views;
using System.Linq;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    class CircuitSettingController : AppApplicationCommand
    {
        public CircuitSettingController(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void Execute()
        {
            var document = GetDocument();

            if (document.IsFamilyDocument)
            {
                return;
            }

            if (Api.CheckIsNotFull)
                return;

            UtilElectricalUnits.EnsureElectricalEnabled(document);

            ExecuteDataSettingUI();
        }
        private void ExecuteDataSettingUI()
        {
            GetElements();

            var document = GetDocument();
            // Only power circuits of CircuitType.Circuit pass IsCircuitSystemType. The list is
            // materialized so the wire-type loop and the model projection see the same systems.
            var electricalSystems = UtilElectricalSystem.GetElectricalSystem(document).Where(e => IsCircuitSystemType(e)).ToList();
            // The first wire type in the electrical settings becomes the default for circuits that
            // have none; First throws if the settings hold no wire types.
            var wireType = UtilElectricalWireMaterial.GetWireTypes(document.Settings.ElectricalSetting).First();

            bool commit = false;

            // The group bundles the parameter update, the protection-factor transaction and the
            // edit transaction, so a single rollback undoes all three when the dialog is
            // cancelled.
            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(GetType().Name);

                var diagramController = new DiagramController(GetUIApplication());
                diagramController.UpdateParametesSchedule(document, false);

                // This transaction is committed before the edit transaction starts, because Revit
                // allows only one open transaction per document at a time.
                using (Transaction transactionUdpate = new Transaction(document))
                {
                    transactionUdpate.Start("Update Shared Parameters");
                    var protectionFactorsController = new ProtectionFactorsController();
                    protectionFactorsController.Update(document);
                    transactionUdpate.Commit();
                }

                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start(GetType().Name);


                    Log.TimeStart();
                    Log.TimeShow();

                    foreach (var electricalSystem in electricalSystems)
                    {
                        if (electricalSystem.WireType == null)
                        {
                            electricalSystem.WireType = wireType;
                        }
                    }

                    // The second OrderBy is a stable sort, so circuits are grouped by panel name
                    // and ordered by start slot within each panel: panel B slot 1, A slot 3 and A
                    // slot 1 become A1, A3, B1.
                    var electricalSystemModels = electricalSystems.OrderBy(e => e.StartSlot).OrderBy(e => e.PanelName).Select(e => new ElectricalSystemModelSpeed(e)).ToList();

                    foreach (var electricalSystemModel in electricalSystemModels)
                    {
                        // Each model gets the open transaction, so edits made in the dialog are
                        // written inside it.
                        electricalSystemModel.SetTransaction(transaction);
                    }

                    Log.TimeShow();

                    var circuitSettingView = new CircuitSettingView(electricalSystemModels, "Circuit Setting");

                    Log.TimeShow();

                    circuitSettingView.Loaded += (s, e) =>
                    {
                        Log.TimeShow();
                    };

                    // ShowDialog blocks until the window closes; a null or false result counts as
                    // cancel.
                    if (circuitSettingView.ShowDialog() == true)
                    {
                        commit = true;
                    }

                    if (commit)
                    {
                        transaction.CommitIgnoreFailure();
                    }
                    else
                    {
                        transaction.RollBack();
                    }
                }

                if (commit)
                {
                    // Assimilate merges the committed transactions into a single undo entry named
                    // after the class.
                    transactionGroup.Assimilate();
                }
                else
                {
                    transactionGroup.RollBack();
                }
            }
        }

        private bool IsCircuitSystemType(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem)
        {
            // Null systems, other system types and non-Circuit circuit types such as spare or
            // space all return false.
            if (electricalSystem is null)
                return false;
            switch (electricalSystem.SystemType)
            {
                case Autodesk.Revit.DB.Electrical.ElectricalSystemType.PowerCircuit:

                    switch(electricalSystem.CircuitType)
                    {
                        case Autodesk.Revit.DB.Electrical.CircuitType.Circuit:
                            return true;
                    }

                    return false;
            }
            return false;
        }
    }
}

/*
 * Opens the circuit settings dialog for power circuits inside one undoable transaction group. It
 * first refreshes schedule parameters and protection-factor shared parameters, then fixes invalid
 * wire types and wraps each circuit in a model bound to the open transaction before showing the
 * dialog. Accepting the dialog keeps every change made in the group. Cancelling rolls back all of
 * it, including the schedule and shared-parameter updates made before the dialog opened.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.Diagram;
using zalrator.WireInConduit.Revit.Core.SharedSetting;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using zalrator.WireInConduit.Revit.Views.Utils;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    internal class CircuitSettingController : AppApplicationCommand
    {
        public CircuitSettingController(UIApplication uiApplication) : base(uiApplication) { }
        public void Execute()
        {
            var document = GetDocument();

            // The command works only on project documents; in a family document it returns without
            // doing anything.
            if (document.IsFamilyDocument)
                return;

            if (Api.CheckIsNotFull)
                return;

            document.EnsureElectricalEnabled();

            ExecuteDataSettingUI();
        }

        private void ExecuteDataSettingUI()
        {
            GetElements();
            var document = GetDocument();

            // Only power circuits of the plain Circuit type pass the filter. The list is
            // materialised so the wire-type loop and the model building below walk the same set.
            var electricalSystems = document.GetElectricalSystem()
                .Where(e => IsCircuitSystemType(e))
                .ToList();

            bool commit = false;

            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(GetType().Name);

                // DiagramController
                var diagramController = new DiagramController(GetUIApplication());
                // This runs inside the group but before the dialog, so a cancelled dialog also
                // undoes this schedule update.
                diagramController.UpdateParametesSchedule(document, false);


                // ProtectionFactors shared parameters
                using (Transaction transactionShared = new Transaction(document))
                {
                    transactionShared.Start("Update Shared Parameters");
                    new ProtectionFactorsController().Update(document);
                    transactionShared.Commit();
                }


                // This transaction stays open while the modal dialog runs, so edits made through
                // the models land in it.
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start(GetType().Name);

                    Log.TimeStart();
                    Log.TimeShow(string.Empty);

                    foreach (var electricalSystem in electricalSystems)
                        electricalSystem.UpdateWireTypeWhenIsNotValid();

                    // The later OrderBy becomes the main key and keeps the earlier one only as a
                    // tie-breaker, so circuits sort by panel name and then by start slot; panel B
                    // slot 1 comes after panel A slot 5.
                    var electricalSystemModelSpeeds = electricalSystems
                        .OrderBy(e => e.StartSlot)
                        .OrderBy(e => e.PanelName)
                        .Select(e => new ElectricalSystemModelSpeed(e))
                        .ToList();

                    // The open transaction is handed to each model before the view is built from
                    // them.
                    foreach (var item in electricalSystemModelSpeeds)
                        item.SetTransaction(transaction);

                    Log.TimeShow();

                    var view = new CircuitSettingView(electricalSystemModelSpeeds, "Circuit Setting");
                    Log.TimeShow();


                    view.Loaded += (s, e) =>
                    {
                        Log.TimeShow();
                    };


                    // Only an explicit true result counts as accepted; a false or null result
                    // leads to rollback.
                    if (view.ShowDialog() == true)
                        commit = true;

                    if (commit)
                        transaction.CommitIgnoreFailure();
                    else
                        transaction.RollBack();
                }

                // Assimilate merges the schedule, shared-parameter and circuit transactions into
                // one undo step, while RollBack discards all three.
                if (commit)
                    transactionGroup.Assimilate();
                else
                    transactionGroup.RollBack();
            }
        }

        /// <summary>
        /// Returns false for null. Spare and space entries, and non-power systems such as data, are
        /// excluded.
        /// </summary>
        bool IsCircuitSystemType(ElectricalSystem electricalSystem)
        {
            if (electricalSystem == null)
                return false;

            var circuitType = electricalSystem.CircuitType;
            var systemType = electricalSystem.SystemType;
            return
                systemType == ElectricalSystemType.PowerCircuit &&
                circuitType == CircuitType.Circuit;
        }
    }
}

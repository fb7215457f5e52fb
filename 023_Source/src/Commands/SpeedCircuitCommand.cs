/*
 * Opens a circuit settings dialog for regular power circuits, with all of its document changes
 * wrapped in one transaction group. After the family-document and license checks, CircuitSetting
 * refreshes circuit parameters and updates protection factors in their own committed transaction.
 * It then sets default wire types and builds models inside a second transaction, which stays open
 * while the dialog is shown. Accepting the dialog commits that transaction and assimilates the
 * group into one undo step. Any other result rolls back the transaction and the whole group, which
 * also undoes the earlier committed steps.
 */
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Core.SharedSetting;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Views;

namespace Commands
{
    internal class SpeedCircuitCommand : AppApplicationCommand
    {
        public SpeedCircuitCommand(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void Execute()
        {
            var document = GetDocument();
            if (document.IsFamilyDocument) return;

            if (LicenseChecker.IsUnlicensed()) return;

            UnitSettings.EnableElectrical(document);
            CircuitSetting();
        }

        private void CircuitSetting()
        {
            GetElements();

            var document = GetDocument();
            // ToList fixes the filtered circuits once, so the wire type loop and the models below
            // work on the same list.
            var electricalcircuit = ElectricalSystemExtensions.GetWireElectricalSystems(document)
                .Where(CanCircuitSetting)
                .ToList();

            var committed = false;

            using (var transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(GetType().Name);

                var resetParameter = new CircuitParameterUpdater(GetUIApplication());
                resetParameter.UpdateElectricalSystems(document, false);

                using (var transaction = new Transaction(document))
                {
                    // This transaction is committed before the dialog opens, so only the group
                    // rollback at the end can undo it.
                    transaction.Start(StringTable.StringAt880());
                    var protectionController = new ProtectionFactorsController();
                    protectionController.Update(document);

                    transaction.Commit();
                }

                using (var transaction = new Transaction(document, GetType().Name))
                {
                    transaction.Start();

                    // The timer starts here, and each TimeShow marks a checkpoint: after the wire
                    // types and models, after building the view, and when the view has loaded.
                    Log.TimeStart();
                    Log.TimeShow(StringTable.Text9());

                    foreach (var electricalsystem in electricalcircuit)
                        ElectricalSystemExtensions.SetDefaultWireType(electricalsystem);

                    // Both sorts are stable, so circuits end up ordered by PanelName, with ties
                    // broken by StartSlot.
                    var circuitModels = electricalcircuit
                        .OrderBy(x => x.StartSlot)
                        .OrderBy(x => x.PanelName)
                        .Select(x => new ElectricalSystemModelSpeed(x))
                        .ToList();

                    foreach (var circuitModel in circuitModels)
                        circuitModel.SetTransaction(transaction);

                    Log.TimeShow(StringTable.Text9());

                    var circuitSettingView = new CircuitSettingView(circuitModels, StringTable.StringAt881() + LicenseChecker.GetVersion());

                    Log.TimeShow(StringTable.Text9());

                    // The handler is attached before ShowDialog, so the last checkpoint fires once
                    // the window has loaded.
                    circuitSettingView.Loaded += (s, e) =>
                    {
                        Log.TimeShow(StringTable.Text9());
                    };

                    if (circuitSettingView.ShowDialog() == true) committed = true;

                    if (committed)
                    {
                        TransactionHelpers.CommitSilently(transaction);
                    }
                    else
                    {
                        transaction.RollBack();
                    }
                }

                if (committed)
                {
                    transactionGroup.Assimilate();
                    return;
                }
                transactionGroup.RollBack();
            }
        }

        /// <summary>
        /// Only non-null PowerCircuit systems whose CircuitType is Circuit pass, so spare and space
        /// entries are excluded.
        /// </summary>
        private bool CanCircuitSetting(ElectricalSystem electricalsystem)
        {
            if (electricalsystem == null) return false;
            var type = electricalsystem.SystemType;
            var isPowerCircuit = type == ElectricalSystemType.PowerCircuit;
            var isRegular = electricalsystem.CircuitType == CircuitType.Circuit;
            return isPowerCircuit && isRegular;
        }
    }
}

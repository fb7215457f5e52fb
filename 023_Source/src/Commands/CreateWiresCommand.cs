/*
 * Runs a command that adds data wire types to a project document and then opens a circuit settings
 * dialog for its non-power circuits. Execute stops on family documents or when unlicensed, and
 * enables electrical units. A failure during wire creation is logged so that the dialog still
 * opens. CircuitSetting filters the document's wire electrical systems and gives each one the
 * default wire type inside one transaction. That transaction is committed only if the dialog
 * returns true.
 */
using System;
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Views;

namespace Commands
{
    internal class CreateWiresCommand : AppApplicationCommand
    {
        public CreateWiresCommand(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void Execute()
        {
            var document = GetDocument();
            if (document.IsFamilyDocument) return;

            if (LicenseChecker.IsUnlicensed()) return;

            UnitSettings.EnableElectrical(document);
            try
            {
                new DataWireTypeService(GetUIApplication()).CreateWires();
            }
            catch (Exception ex)
            {
                // The exception is logged rather than rethrown, so CircuitSetting below still
                // runs.
                Log.Error($"{StringTable.StringAt868()}{ex}");
            }
            CircuitSetting();
        }

        private void CircuitSetting()
        {
            GetElements();
            var document = GetDocument();
            var electricalcircuit = ElectricalSystemExtensions.GetWireElectricalSystems(document)
                .Where(CanCircuitSetting);

            // Each OrderBy re-sorts the whole sequence and is stable, so the final order is by
            // PanelName, then StartSlot, then SystemType for ties.
            var circuitModels = electricalcircuit
                .OrderBy(x => x.SystemType)
                .OrderBy(x => x.StartSlot)
                .OrderBy(x => x.PanelName)
                .Select(x => new DataElectricalSystemModel(x))
                .ToList();

            using (var transaction = new Transaction(document))
            {
                transaction.Start(GetType().Name);

                bool committed = false;

                // electricalcircuit is a deferred query, so the filter runs again here. These wire
                // type changes belong to the open transaction.
                foreach (var electricalsystem in electricalcircuit)
                    ElectricalSystemExtensions.SetDefaultWireType(electricalsystem);

                foreach (var circuitModel in circuitModels)
                    circuitModel.SetTransaction(transaction);

                var circuitsettingview = new CircuitSettingView(circuitModels, StringTable.StringAt869() + LicenseChecker.GetVersion());
                if (circuitsettingview.ShowDialog() == true)
                    committed = true;

                // If the dialog is closed or cancelled (false or null), everything done in this
                // transaction is rolled back, including the default wire types.
                if (committed) transaction.Commit();
                else transaction.RollBack();
            }
        }
        /// <summary>
        /// Accepts seven system types: Data, Telephone, Security, FireAlarm, NurseCall, Controls
        /// and Communication. Any other type, such as PowerCircuit, is left out.
        /// </summary>
        private bool CanCircuitSetting(ElectricalSystem electricalsystem)
        {
            var type = electricalsystem.SystemType;
            var isData = type == ElectricalSystemType.Data;
            var isTelephone = type == ElectricalSystemType.Telephone;
            var isSecurity = type == ElectricalSystemType.Security;
            var isFireAlarm = type == ElectricalSystemType.FireAlarm;
            var isNurseCall = type == ElectricalSystemType.NurseCall;
            var isControls = type == ElectricalSystemType.Controls;
            var isCommunication = type == ElectricalSystemType.Communication;
            return isData || isTelephone || isSecurity || isFireAlarm || isNurseCall || isControls || isCommunication;
        }
    }
}

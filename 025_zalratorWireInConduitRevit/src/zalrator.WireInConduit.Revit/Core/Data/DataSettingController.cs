/*
 * Opens the circuit setting dialog for non-power system types such as data, telephone and fire
 * alarm, and commits or rolls back its edits. Execute applies the same document checks as the
 * power-circuit command, then tries DataWireTypeService.CreateWires. A failure there is only
 * logged, so the dialog still opens. ExecuteDataSettingUI assigns a default wire type and wraps
 * each system in a DataElectricalSystemModel bound to one transaction, which is committed only
 * when the dialog returns true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    class DataSettingController : AppApplicationCommand
    {
        public DataSettingController(UIApplication uiApplication) : base(uiApplication)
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

            try
            {
                var dataWireTypeService = new DataWireTypeService(GetUIApplication());
                dataWireTypeService.CreateWires();
            }
            catch (Exception ex)
            {
                Log.Error($"Create Data Wires Error {ex}");
            }

            ExecuteDataSettingUI();
        }
        private void ExecuteDataSettingUI()
        {
            GetElements();

            var document = GetDocument();
            // electricalSystems stays a deferred query, so it is evaluated again both by the model
            // list and by the wire-type loop.
            var electricalSystems = UtilElectricalSystem.GetElectricalSystem(document).Where(e => IsDataSystemType(e));
            // The last wire type in the electrical settings becomes the default for systems that
            // have none; Last throws if the settings hold no wire types.
            var wireType = UtilElectricalWireMaterial.GetWireTypes(document.Settings.ElectricalSetting).Last();

            // Each later OrderBy is stable, so the final order is panel name, then start slot,
            // then system type. The models are built before the transaction starts.
            var electricalSystemModels = electricalSystems.OrderBy(e => e.SystemType).OrderBy(e => e.StartSlot).OrderBy(e => e.PanelName).Select(e => new DataElectricalSystemModel(e)).ToList();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(GetType().Name);

                bool commit = false;

                foreach (var electricalSystem in electricalSystems)
                {
                    if (electricalSystem.WireType == null)
                    {
                        electricalSystem.WireType = wireType;
                    }
                }

                foreach (var electricalSystemModel in electricalSystemModels)
                {
                    electricalSystemModel.SetTransaction(transaction);
                }

                var circuitSettingView = new CircuitSettingView(electricalSystemModels, "Data Setting");
                // Only a true dialog result commits; closing or cancelling rolls back both the
                // default wire types and the edits.
                if (circuitSettingView.ShowDialog() == true)
                {
                    commit = true;
                }

                if (commit)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        private bool IsDataSystemType(ElectricalSystem electricalSystem)
        {
            // Seven system types count as data systems; power and every other type return false.
            switch (electricalSystem.SystemType)
            {
                case ElectricalSystemType.Telephone:
                case ElectricalSystemType.Data:
                case ElectricalSystemType.FireAlarm:
                case ElectricalSystemType.Security:
                case ElectricalSystemType.NurseCall:
                case ElectricalSystemType.Controls:
                case ElectricalSystemType.Communication:
                    return true;
            }
            return false;
        }
    }
}

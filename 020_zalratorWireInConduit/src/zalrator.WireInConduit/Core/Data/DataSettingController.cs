/*
 * Opens the settings dialog for low-voltage circuits: data, telephone, security, fire alarm, nurse
 * call, controls and communication. Before the dialog it tries to create the data wire material
 * and wire types, logging and ignoring any error so the dialog still opens. The circuit edits then
 * run in one transaction that is committed only when the dialog returns true and rolled back
 * otherwise. Wire types created earlier are not part of that transaction and stay.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Models.Model;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    /// <summary>
    /// DataSettingController
    /// </summary>
    internal class DataSettingController : AppApplicationCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiApplication"></param>
        public DataSettingController(UIApplication uiApplication) : base(uiApplication) { }
        /// <summary>
        /// Main
        /// </summary>
        public void Execute()
        {
            var document = GetDocument();

            if (document.IsFamilyDocument)
                return;

            if (Api.CheckIsNotFull)
                return;

            document.EnsureElectricalEnabled();

            // DataWireTypeService returns early when a data material already exists, so running
            // this command again does not create the wires a second time.
            try
            {
                var dataWireTypeController = new DataWireTypeService(GetUIApplication());
                dataWireTypeController.CreateWires();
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

            // Left lazy, so the filter reruns each time electricalSystems is enumerated: once to
            // build the models and once in the wire-type loop.
            var electricalSystems = document.GetElectricalSystem()
                .Where(e => IsDataSystemType(e));

            // Only the last OrderBy is the main key and the earlier ones act as tie-breakers,
            // giving panel name, then start slot, then system type.
            var electricalSystemModelSpeeds = electricalSystems
                .OrderBy(e => e.SystemType)
                .OrderBy(e => e.StartSlot)
                .OrderBy(e => e.PanelName)
                .Select(e => new DataElectricalSystemModel(e))
                .ToList();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(GetType().Name);
                bool commit = false;

                // This runs after the models were built above but inside the transaction, so these
                // wire-type changes are rolled back with a cancelled dialog.
                foreach (var item in electricalSystems)
                    item.UpdateWireTypeWhenIsNotValid();

                foreach (var item in electricalSystemModelSpeeds)
                    item.SetTransaction(transaction);

                var view = new CircuitSettingView(electricalSystemModelSpeeds, "Data Setting");
                if (view.ShowDialog() == true)
                    commit = true;

                if (commit)
                    transaction.Commit();
                else
                    transaction.RollBack();
            }
        }

        /// <summary>
        /// Any other system type, including power circuits, returns false.
        /// </summary>
        bool IsDataSystemType(ElectricalSystem electricalSystem)
        {
            switch (electricalSystem.SystemType)
            {
                case ElectricalSystemType.Data:
                case ElectricalSystemType.Telephone:
                case ElectricalSystemType.Security:
                case ElectricalSystemType.FireAlarm:
                case ElectricalSystemType.NurseCall:
                case ElectricalSystemType.Controls:
                case ElectricalSystemType.Communication:
                    return true;
                default:
                    break;
            }
            return false;
        }
    }
}

/*
 * Moves an electrical circuit one step up or down in its panel's schedule. Each method resolves
 * the id to an ElectricalSystem and stops quietly if it is not one. It then opens a Revit
 * transaction, because Revit requires one for model changes, and asks the template service to move
 * the circuit within its base equipment.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.WireInConduit.Extensions;
using zalrator.Revit.DB;

#endregion

namespace zalrator.WireInConduit.Revit.Services
{
    public class PanelScheduleMoveCircuitController
    {
        /// <summary>
        /// One service instance is shared by both move methods.
        /// </summary>
        private readonly PanelScheduleTemplateService panelScheduleTemplateService = new PanelScheduleTemplateService();

        public void MoveCircuitDown(Document document, ElementId elementId)
        {
            var electricalSystem = elementId.GetElement<ElectricalSystem>(document);
            if (electricalSystem is null) return;
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Move Down");
                // The third argument picks the direction: false here moves down, and true in
                // MoveCircuitUp moves up.
                panelScheduleTemplateService.MoveCircuit(electricalSystem.BaseEquipment, electricalSystem, false);
                transaction.CommitIgnoreFailure();
            }
        }

        public void MoveCircuitUp(Document document, ElementId elementId)
        {
            var electricalSystem = elementId.GetElement<ElectricalSystem>(document);
            if (electricalSystem is null) return;
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Move Up");
                panelScheduleTemplateService.MoveCircuit(electricalSystem.BaseEquipment, electricalSystem, true);
                // The transaction is named "Move Up", which is the name shown for this change in
                // Revit's undo history.
                transaction.CommitIgnoreFailure();
            }
        }
    }
}

/*
 * Moves an electrical circuit one step up or down in its panel schedule. Each public method
 * resolves the element id to an ElectricalSystem and opens a transaction named after itself. It
 * then passes the circuit and its BaseEquipment to PanelScheduleTemplateService.MoveCircuit with a
 * direction flag and commits.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using CircuitParameterHelpers;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// PanelScheduleMoveCircuitController
    /// </summary>
    public class PanelScheduleMoveCircuitController
    {
        private PanelScheduleTemplateService panelScheduleTemplateService = new PanelScheduleTemplateService();

        /// <summary>
        /// MoveCircuitDown
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elementId"></param>
        public void MoveCircuitDown(Document document, ElementId elementId)
        {
            var electricalSystem = elementId.GetElement<ElectricalSystem>(document);

            // Ids that don't resolve to an ElectricalSystem end the call without opening a
            // transaction or changing the model.
            if (electricalSystem == null)
                return;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(nameof(MoveCircuitDown));

                // The false flag here, and true in MoveCircuitUp, is the only difference between
                // the two methods.
                panelScheduleTemplateService.MoveCircuit(
                    electricalSystem.BaseEquipment,
                    electricalSystem,
                    false
                    );

                // The commit runs inside the using block, so the transaction is disposed only
                // after the change has been committed.
                TransactionHelpers.CommitSilently(transaction);
            }
        }

        /// <summary>
        /// MoveCircuitUp
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elementId"></param>
        public void MoveCircuitUp(Document document, ElementId elementId)
        {
            var electricalSystem = elementId.GetElement<ElectricalSystem>(document);

            if (electricalSystem == null)
                return;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(nameof(MoveCircuitUp));

                panelScheduleTemplateService.MoveCircuit(
                    electricalSystem.BaseEquipment,
                    electricalSystem,
                    true
                    );

                TransactionHelpers.CommitSilently(transaction);
            }
        }
    }
}

/*
 * Renames or clears circuit names in the active document. UpdateCircuitNames gets the panels from
 * the equipment service and has the circuit-name service update each one. Clear writes an empty
 * name to every electrical system the system service selects. Each pass runs in a single
 * transaction, so its changes commit together, and if a call throws none are kept.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Services;

namespace zalrator.CircuitName.Controllers
{
    public class ElectricalSystemController
    {
        private readonly UIApplication uiapp;
        private readonly ElectricalSystemService electricalSystemService;
        private readonly ElectricalEquipamentService electricalEquipamentService;
        private readonly CircuitNameElectricalSystemService circuitNameElectricalSystemService;

        /// <summary>
        /// Each controller creates its own three services and shares none of them with other
        /// controllers.
        /// </summary>
        public ElectricalSystemController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            electricalSystemService = new ElectricalSystemService();
            electricalEquipamentService = new ElectricalEquipamentService();
            circuitNameElectricalSystemService = new CircuitNameElectricalSystemService();
        }

        public void UpdateCircuitNames()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Change Circuit Name");

                var panels = electricalEquipamentService.Select(document);
                // If the service returns no panels, the transaction commits without any change.
                foreach (var panel in panels)
                {
                    circuitNameElectricalSystemService.UpdateCircuitName(panel);
                }

                transaction.Commit();
            }
        }
        public void Clear()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Clear Circuit Name");

                var electricalSystems = electricalSystemService.Select(document);
                foreach (var electricalSystem in electricalSystems)
                {
                    // An empty string, not null, is written as the name of each system.
                    circuitNameElectricalSystemService.SetCircuitName(electricalSystem, "");
                }

                transaction.Commit();
            }
        }
    }
}

/*
 * Sets electrical equipment in the active document to the ByProject circuit naming through the
 * equipment service. Each public method runs one service call inside its own transaction and
 * commits it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Services;

namespace zalrator.CircuitName.Controllers
{
    public class ElectricalEquipamentController
    {
        private readonly UIApplication uiapp;
        private readonly ElectricalEquipamentService electricalEquipamentService;

        public ElectricalEquipamentController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            electricalEquipamentService = new ElectricalEquipamentService();
        }

        public void SetByProject()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Update ElectricalEquipament ByProject");

                // Passes CircuitNaming.ByProject to the service; the commit is reached only if the
                // call returns without throwing.
                electricalEquipamentService.SetCircuitNamingSchemeType(document, CircuitNaming.ByProject);

                transaction.Commit();
            }
        }
        public void UpdateByProject()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                // Uses the same transaction name as SetByProject, so both appear under one label
                // in Revit's undo history.
                transaction.Start("Update ElectricalEquipament ByProject");

                electricalEquipamentService.UpdateCircuitNamingSchemeType(document, CircuitNaming.ByProject);

                transaction.Commit();
            }
        }
    }
}

/*
 * Manages the circuit-name shared parameter of the active document. Create adds it through the
 * service, Exists looks it up and Delete removes the element the service finds. The write
 * operations run inside named transactions; the lookup does not need one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Services;

namespace zalrator.CircuitName.Controllers
{
    public class SharedParameterController
    {
        private readonly UIApplication uiapp;
        private readonly CircuitNameSharedParameterService circuitNameSharedParameterService;

        public SharedParameterController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            circuitNameSharedParameterService = new CircuitNameSharedParameterService();
        }

        /// <summary>
        /// Create Project Parameter.
        /// </summary>
        public void Create()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create Shared Parameter");

                circuitNameSharedParameterService.Create(document);

                transaction.Commit();
            }
        }
        /// <summary>
        /// Read-only, so it opens no transaction. It returns true when the service finds a
        /// parameter element in the document.
        /// </summary>
        public bool Exists()
        {
            var document = uiapp.ActiveUIDocument.Document;

            return circuitNameSharedParameterService.GetCircuitNameSharedParameter(document) is not null;
        }

        public void Delete()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Delete Shared Parameter");

                var parameter = circuitNameSharedParameterService.GetCircuitNameSharedParameter(document);
                // If the parameter is absent, the transaction still starts and commits with no
                // change, so Delete can be called repeatedly.
                if (parameter is not null)
                {
                    // The element is deleted by its Id inside the open transaction.
                    document.Delete(parameter.Id);
                }

                transaction.Commit();
            }
        }
    }
}

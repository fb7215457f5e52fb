/*
 * Wraps the circuit naming service in Revit transactions on the active document: Create and Delete
 * each start a named transaction, call the matching service method and commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Services;

namespace zalrator.CircuitName.Controllers
{
    public class CircuitNamingController
    {
        private readonly UIApplication uiapp;
        private readonly CircuitNamingService circuitNamingService;

        public CircuitNamingController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            // One service instance is created per controller and is used by both operations.
            circuitNamingService = new CircuitNamingService();
        }

        public void Create()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create Circuit Naming");

                // Document changes are allowed only inside a started transaction; if this call
                // throws, Commit is skipped and disposing the uncommitted transaction rolls it
                // back.
                circuitNamingService.Create(document);

                transaction.Commit();
            }
        }
        public void Delete()
        {
            var document = uiapp.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Delete Circuit Naming");

                circuitNamingService.Delete(document);

                transaction.Commit();
            }
        }
    }
}

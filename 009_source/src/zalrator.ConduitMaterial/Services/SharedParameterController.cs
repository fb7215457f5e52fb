/*
 * Adds the material shared parameter to a document. The definition comes from
 * MaterialSharedParameterService, and SharedParameterService creates it inside a single
 * transaction named Create Shared Parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.ConduitMaterial.Services
{
    public class SharedParameterController
    {
        private readonly UIApplication uiapp;
        private readonly SharedParameterService sharedParameterService;
        private readonly MaterialSharedParameterService materialSharedParameterService;
        public SharedParameterController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            this.sharedParameterService = new SharedParameterService();
            this.materialSharedParameterService = new MaterialSharedParameterService();
        }

        public void Create()
        {
            // The document is taken from the application when Create runs, not when the controller
            // is built.
            var document = uiapp.GetDocument();
            var sharedParameter = materialSharedParameterService.GetSharedParameterMaterial();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Create Shared Parameter");

                sharedParameterService.Create(document, sharedParameter);

                transaction.Commit();
            }
        }
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ConduitMaterial.Services.ExtensibleStorage;

namespace zalrator.ConduitMaterial.Services
{
    public class CommandViewController
    {
        private readonly UIApplication uiapp;
        private readonly StorageService storageService;
        private readonly ConduitMaterialService conduitMaterialService;
        private readonly SharedParameterController sharedParameterController;
        public CommandViewController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            this.storageService = new StorageService();
            this.conduitMaterialService = new ConduitMaterialService();
            this.sharedParameterController = new SharedParameterController(uiapp);
        }

        /// <summary>
        /// Enable / Disable the Conduit and CableTray Material Updater: creates the material parameter when missing,
        /// switches the updating on when it is off (and off when it is on) and registers the updaters again.
        /// </summary>
        public void CreateUpdateConduitMaterial()
        {
            var document = uiapp.GetDocument();
            if (!conduitMaterialService.IsMaterialParameterExists(document))
                sharedParameterController.Create();

            var data = storageService.GetData(document);
            var enable = !(data.Conduit || data.CableTray);
            data.Conduit = enable;
            data.CableTray = enable;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Conduit Material");
                storageService.SetData(document, data);
                transaction.Commit();
            }

            Revit.App.RevitUpdaterBuilder.Register(document);

            TaskDialog.Show("Conduit Material", enable ?
                "Conduit and CableTray Material Updater enabled." :
                "Conduit and CableTray Material Updater disabled.");
        }
    }
}

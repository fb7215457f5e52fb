using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

namespace zalrator.ConduitMaterial.Services
{
    public class ConduitMaterialController
    {
        private readonly UIApplication uiapp;
        private readonly ConduitMaterialService conduitMaterialService;
        private readonly SelectService selectService;
        public ConduitMaterialController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            this.conduitMaterialService = new ConduitMaterialService();
            this.selectService = new SelectService();
        }

        /// <summary>
        /// Paints every conduit with the material of its type.
        /// </summary>
        public void UpdateConduits()
        {
            var document = uiapp.GetDocument();
            if (!conduitMaterialService.IsMaterialParameterExists(document))
                return;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Update Conduits");

                foreach (var conduit in selectService.SelectElements<Conduit>(document))
                {
                    conduitMaterialService.PaintConduit(conduit);
                }

                transaction.Commit();
            }
        }
    }
}

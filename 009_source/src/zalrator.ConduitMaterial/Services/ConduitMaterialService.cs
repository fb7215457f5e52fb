using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.ConduitMaterial.Services
{
    public class ConduitMaterialService
    {
        private readonly MaterialSharedParameterService materialSharedParameterService;
        private readonly PaintService paintService;
        private readonly SelectService selectService;
        public ConduitMaterialService()
        {
            this.materialSharedParameterService = new MaterialSharedParameterService();
            this.paintService = new PaintService();
            this.selectService = new SelectService();
        }

        public bool IsMaterialParameterExists(Document document)
        {
            return materialSharedParameterService.GetMaterialSharedParameter(document) != null;
        }

        public ElementId FindConduitTypeParameter(Document document)
        {
            return materialSharedParameterService.GetMaterialSharedParameter(document)?.Id ?? ElementId.InvalidElementId;
        }

        public void PaintConduit(Conduit conduit)
        {
            var conduitType = conduit.Document.GetElement(conduit.GetTypeId());
            var materialId = materialSharedParameterService.GetMaterialId(conduitType);
            paintService.PaintElementFaces(conduit, materialId);
        }

        public void PaintConduit(ConduitType conduitType)
        {
            foreach (var conduit in selectService.SelectElementsByType<Conduit>(conduitType.Document, BuiltInCategory.OST_Conduit, conduitType.Id))
            {
                PaintConduit(conduit);
            }
        }
    }
}

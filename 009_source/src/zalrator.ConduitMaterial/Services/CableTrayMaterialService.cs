using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.ConduitMaterial.Services
{
    public class CableTrayMaterialService
    {
        private readonly MaterialSharedParameterService materialSharedParameterService;
        private readonly PaintService paintService;
        private readonly SelectService selectService;
        public CableTrayMaterialService()
        {
            this.materialSharedParameterService = new MaterialSharedParameterService();
            this.paintService = new PaintService();
            this.selectService = new SelectService();
        }

        public bool IsMaterialParameterExists(Document document)
        {
            return materialSharedParameterService.GetMaterialSharedParameter(document) != null;
        }

        public ElementId FindCableTrayTypeParameter(Document document)
        {
            return materialSharedParameterService.GetMaterialSharedParameter(document)?.Id ?? ElementId.InvalidElementId;
        }

        public void PaintCableTray(CableTray cableTray)
        {
            var cableTrayType = cableTray.Document.GetElement(cableTray.GetTypeId());
            var materialId = materialSharedParameterService.GetMaterialId(cableTrayType);
            paintService.PaintElementFaces(cableTray, materialId);
        }

        public void PaintCableTray(CableTrayType cableTrayType)
        {
            foreach (var cableTray in selectService.SelectElementsByType<CableTray>(cableTrayType.Document, BuiltInCategory.OST_CableTray, cableTrayType.Id))
            {
                PaintCableTray(cableTray);
            }
        }
    }
}

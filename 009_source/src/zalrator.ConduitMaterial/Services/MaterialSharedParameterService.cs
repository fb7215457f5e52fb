using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.ConduitMaterial.Services
{
    public class MaterialSharedParameterService
    {
        private readonly SharedParameterService sharedParameterService;

        public MaterialSharedParameterService()
        {
            this.sharedParameterService = new SharedParameterService();
        }

        public SharedParameterSetting GetSharedParameterMaterial()
        {
            var setting = new SharedParameterSetting();
            setting.Name = "Conduit Material";
            setting.Description = "Material painted on the faces of the conduits and cable trays of the type.";
            setting.Categories = new[] { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_CableTray };
            setting.Type = SpecTypeId.Reference.Material;
            setting.Group = GroupTypeId.Materials;
            setting.Instance = false;
            setting.Guid = new Guid("2F6C1B7E-8D54-4A39-9E0B-3C7A5D1F9E20");
            return setting;
        }

        public SharedParameterElement GetMaterialSharedParameter(Document document)
        {
            return sharedParameterService.Select(document, GetSharedParameterMaterial());
        }

        public ElementId GetMaterialId(Element elementType)
        {
            var parameter = elementType?.get_Parameter(GetSharedParameterMaterial().Guid);
            if (parameter == null) return ElementId.InvalidElementId;
            return parameter.AsElementId();
        }
    }
}

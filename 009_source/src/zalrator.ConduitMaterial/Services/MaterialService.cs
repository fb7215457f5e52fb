using Autodesk.Revit.DB;
using System.Linq;

namespace zalrator.ConduitMaterial.Services
{
    public class MaterialService
    {
        public Material FindMaterial(Document document, string name)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(Material))
                .Cast<Material>()
                .FirstOrDefault(e => e.Name.Equals(name));
        }
        public Material CreateMaterial(Document document, string name)
        {
            var materialId = Material.Create(document, name);
            return document.GetElement(materialId) as Material;
        }
    }
}

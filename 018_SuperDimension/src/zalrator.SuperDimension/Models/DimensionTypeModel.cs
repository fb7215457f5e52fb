/*
 * Keeps a dimension type's name and id so it can be shown in a list and later looked up again by
 * id. ToString gives the id, a tab, then the name.
 */
using Autodesk.Revit.DB;

namespace zalrator.SuperDimension.Models
{
    public class DimensionTypeModel
    {
        public DimensionTypeModel(DimensionType element)
        {
            Name = element.Name;
            Id = element.Id;
        }

        public string Name { get; set; }
        public ElementId Id { get; set; }

        public override string ToString()
        {
            return $"{Id} \t{Name}";
        }
    }
}

using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Families of the elements
    /// </summary>
    public class FamilyService
    {
        /// <summary>
        /// Part type of the family of the element (Undefined for other elements)
        /// </summary>
        public PartType GetFamilyPartType(Element element)
        {
            var family = (element as FamilyInstance)?.Symbol?.Family;
            var parameter = family?.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            if (parameter is null || !parameter.HasValue)
                return PartType.Undefined;
            return (PartType)parameter.AsInteger();
        }
    }
}

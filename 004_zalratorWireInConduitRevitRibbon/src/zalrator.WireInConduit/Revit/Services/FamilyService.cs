using Autodesk.Revit.DB;
using System.Linq;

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

        /// <summary>
        /// The family of that name in the document, null when there is none
        /// </summary>
        public Family SelectFamily(Document document, string familyName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
        }
    }
}

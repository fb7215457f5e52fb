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

        /// <summary>
        /// The first type of the family, null when there is none
        /// </summary>
        public FamilySymbol GetFamilySymbol(Family family)
        {
            return family?.GetFamilySymbolIds().OrderBy(id => id.Value).Select(id => family.Document.GetElement(id) as FamilySymbol).FirstOrDefault();
        }

        /// <summary>
        /// The type of that name of the family of that name, null when there is none
        /// </summary>
        public FamilySymbol SelectFamilySymbol(Document document, string familyName, string name)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(s => s.FamilyName == familyName && s.Name == name);
        }
    }
}

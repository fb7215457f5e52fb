using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Family types of a category by family name
    /// </summary>
    public static class UtilFamily
    {
        public static List<FamilySymbol> GetFamilySymbols(Document document, BuiltInCategory builtInCategory, string familyName)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(builtInCategory)
                .Cast<FamilySymbol>()
                .Where(s => s.FamilyName == familyName)
                .ToList();
        }

        public static FamilySymbol GetFamilySymbol(Document document, BuiltInCategory builtInCategory, string familyName)
        {
            return GetFamilySymbols(document, builtInCategory, familyName).FirstOrDefault();
        }

        public static FamilySymbol GetFamilySymbol(Document document, BuiltInCategory builtInCategory, string familyName, string name)
        {
            return GetFamilySymbols(document, builtInCategory, familyName).FirstOrDefault(s => s.Name == name);
        }
    }
}

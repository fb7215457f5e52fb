using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace App.ConnectorTools
{
    /// <summary>
    /// PartTypeResolver: finds a family, its types and its instances by category and family name
    /// </summary>
    internal static class PartTypeResolver
    {
        /// <summary>
        /// Name of the category in the document
        /// </summary>
        public static string A(Document document, BuiltInCategory category)
        {
            return Category.GetCategory(document, category)?.Name ?? category.ToString();
        }

        /// <summary>
        /// First instance of the family
        /// </summary>
        public static Element A(Document document, BuiltInCategory category, string familyName)
        {
            return a(document, category, familyName).FirstOrDefault();
        }

        /// <summary>
        /// Type of the family with that name
        /// </summary>
        public static FamilySymbol A(Document document, BuiltInCategory category, string familyName, string typeName)
        {
            return C(document, category, familyName).OfType<FamilySymbol>().FirstOrDefault(x => x.Name == typeName);
        }

        /// <summary>
        /// Instances of the family
        /// </summary>
        public static IEnumerable<Element> a(Document document, BuiltInCategory category, string familyName)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType()
                .OfType<FamilyInstance>().Where(x => x.Symbol?.FamilyName == familyName);
        }

        /// <summary>
        /// Type of the family whose name is that name in any case
        /// </summary>
        public static FamilySymbol a(Document document, BuiltInCategory category, string familyName, string typeName)
        {
            return C(document, category, familyName).OfType<FamilySymbol>().FirstOrDefault(x => string.Equals(x.Name.Trim(), typeName, System.StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// First type of the family
        /// </summary>
        public static FamilySymbol b(Document document, BuiltInCategory category, string familyName)
        {
            return C(document, category, familyName).OfType<FamilySymbol>().FirstOrDefault();
        }

        /// <summary>
        /// The family
        /// </summary>
        public static Family B(Document document, BuiltInCategory category, string familyName)
        {
            return b(document, category, familyName)?.Family;
        }

        /// <summary>
        /// Types of the family
        /// </summary>
        public static IEnumerable<Element> C(Document document, BuiltInCategory category, string familyName)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsElementType()
                .OfType<FamilySymbol>().Where(x => x.FamilyName == familyName);
        }

        /// <summary>
        /// Name of the category in the document
        /// </summary>
        public static string GetCategoryName(Document document, BuiltInCategory category)
        {
            return A(document, category);
        }

        /// <summary>
        /// First element (no type) of the category, null when there is none
        /// </summary>
        public static Element GetElement(Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType().FirstElement();
        }

        /// <summary>
        /// The family of that name whose category is the category, null when there is none
        /// </summary>
        public static Family FindFamily(Document document, BuiltInCategory category, string familyName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>()
                .FirstOrDefault(x => x.Name == familyName && x.FamilyCategoryId == new ElementId(category));
        }
    }
}

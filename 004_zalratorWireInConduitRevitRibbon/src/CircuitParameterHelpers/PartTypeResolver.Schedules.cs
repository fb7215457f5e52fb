using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// The category, family, types and instances of the wire-length tag family (the wire schedule)
    /// </summary>
    internal static partial class PartTypeResolver
    {
        /// <summary>
        /// Name of the category in the document
        /// </summary>
        public static string A(Document document, BuiltInCategory category)
        {
            return GetCategoryName(document, category);
        }

        /// <summary>
        /// First instance of the family, or null
        /// </summary>
        public static Element A(Document document, BuiltInCategory category, string familyName)
        {
            return a(document, category, familyName).FirstOrDefault();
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
        /// Type of the family whose name is that name in any case, or null
        /// </summary>
        public static FamilySymbol a(Document document, BuiltInCategory category, string familyName, string typeName)
        {
            return C(document, category, familyName).OfType<FamilySymbol>().FirstOrDefault(x => string.Equals(x.Name.Trim(), typeName, System.StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The family of a category with that name, or null
        /// </summary>
        public static Family B(Document document, BuiltInCategory category, string familyName)
        {
            return FindFamily(document, category, familyName);
        }

        /// <summary>
        /// Types of the family
        /// </summary>
        public static IEnumerable<Element> C(Document document, BuiltInCategory category, string familyName)
        {
            return zalrator.WireInConduit.Extensions.UtilFamily.GetFamilySymbols(document, category, familyName);
        }
    }
}

using Autodesk.Revit.DB;
using System.Linq;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Families and family types of the document by name (the tag families of the wires)
    /// </summary>
    internal static partial class PartTypeResolver
    {
        /// <summary>
        /// The family type of a category, by family name and type name, or null
        /// </summary>
        public static FamilySymbol A(Document document, BuiltInCategory builtInCategory, string familyName, string typeName)
        {
            return zalrator.WireInConduit.Extensions.UtilFamily.GetFamilySymbol(document, builtInCategory, familyName, typeName);
        }

        /// <summary>
        /// The first family type of a category with that family name, or null
        /// </summary>
        public static FamilySymbol b(Document document, BuiltInCategory builtInCategory, string familyName)
        {
            return zalrator.WireInConduit.Extensions.UtilFamily.GetFamilySymbol(document, builtInCategory, familyName);
        }

        /// <summary>
        /// The family of that name, or null
        /// </summary>
        public static Family B(Document document, string familyName)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(Family))
                .Cast<Family>()
                .FirstOrDefault(f => f.Name == familyName);
        }

        /// <summary>
        /// The family name of the element's type (empty when it has none)
        /// </summary>
        public static string GetTypeName(Element element)
        {
            return (element.Document.GetElement(element.GetTypeId()) as ElementType)?.FamilyName ?? string.Empty;
        }
    }
}

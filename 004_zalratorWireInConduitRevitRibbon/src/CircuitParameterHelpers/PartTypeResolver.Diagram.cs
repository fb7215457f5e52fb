using Autodesk.Revit.DB;
using System.Linq;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// The category name, the first element of a category and the annotation families of the diagrams
    /// </summary>
    internal static partial class PartTypeResolver
    {
        /// <summary>
        /// Name of the category in the document
        /// </summary>
        public static string GetCategoryName(Document document, BuiltInCategory category)
        {
            return Category.GetCategory(document, category)?.Name ?? category.ToString();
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

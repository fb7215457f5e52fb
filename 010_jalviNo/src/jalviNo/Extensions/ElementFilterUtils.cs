/*
 * Builds Revit element filters that pair a category test with a test of whether elements are
 * types. The first method keeps only instances in the category, and the second keeps only element
 * types in it. The third keeps instances that are either in the category or family instances of
 * any category.
 */
using Autodesk.Revit.DB;

namespace jalviNo.Extensions
{
    public static class ElementFilterUtils
    {
        public static ElementFilter CreateElementCategoryFilter(BuiltInCategory category)
        {
            // Passing true inverts the type filter, so element types are excluded and only
            // instances pass.
            return new LogicalAndFilter(
                new ElementIsElementTypeFilter(true),
                new ElementCategoryFilter(category));
        }
        public static ElementFilter CreateElementTypeCategoryFilter(BuiltInCategory category)
        {
            return new LogicalAndFilter(
                new ElementIsElementTypeFilter(),
                new ElementCategoryFilter(category));
        }
        public static ElementFilter CreateFamilyInstanceOrCategoryFilter(BuiltInCategory category)
        {
            return new LogicalAndFilter(
                new ElementIsElementTypeFilter(true),
                new LogicalOrFilter(
                    new ElementCategoryFilter(category),
                    new ElementClassFilter(typeof(FamilyInstance))
                    ));
        }
    }
}

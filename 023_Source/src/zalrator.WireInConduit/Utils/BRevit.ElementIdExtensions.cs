/*
 * Category tests for Revit elements. Each numbered predicate compares the element's category id
 * with one fixed built-in category through IsOfCategory, so adding a check means adding one more
 * one-line wrapper.
 */
using Autodesk.Revit.DB;

namespace App.ConnectorTools
{
    internal static class CategoryChecks
    {
        /// <summary>
        /// These two categories are kept as constants and are used by IsCategoryNine and
        /// IsCategoryEleven in the same way as the inline values in the other checks.
        /// </summary>
        private const BuiltInCategory CategoryNine = BuiltInCategory.OST_SwitchSystem;
        private const BuiltInCategory CategoryEleven = BuiltInCategory.OST_ElectricalInternalCircuits;

        /// <summary>
        /// An element with no category fails the pattern match and yields false rather than
        /// throwing. The comparison is by ElementId, so only that exact built-in category matches,
        /// not its subcategories.
        /// </summary>
        public static bool IsOfCategory(this Element element, BuiltInCategory built)
        {
            return element.Category is Category category && category.Id.Equals(new ElementId(built));
        }

        public static bool IsCategoryOne(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_Conduit);

        public static bool IsCategoryTwo(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_ConduitFitting);

        public static bool IsCategoryThree(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_CableTray);

        public static bool IsCategoryFour(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_CableTrayFitting);

        public static bool IsCategoryFive(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_ElectricalEquipment);

        public static bool IsCategorySix(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_ElectricalFixtures);

        public static bool IsCategorySeven(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_LightingFixtures);

        public static bool IsCategoryEight(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_LightingDevices);

        public static bool IsCategoryNine(this Element element)
        => element.IsOfCategory(CategoryNine);

        public static bool IsCategoryTen(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_ElectricalCircuit);

        public static bool IsCategoryEleven(this Element element)
        => element.IsOfCategory(CategoryEleven);

        public static bool IsCategoryTwelve(this Element element)
        => element.IsOfCategory(BuiltInCategory.OST_Wire);
    }
}

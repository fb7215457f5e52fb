/*
 * Looks up a Family in a document by name, optionally limited to a built-in category. Both
 * searches scan every Family element, compare names with a case-insensitive ordinal match, and
 * return the first match in collector order, or null when none matches.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Revit.DB;

namespace CableTrayConduit
{
    internal static class DocumentFamilyExtensions
    {
        public static Family FindFamilyByNameAndCategory(this Document document, string name, BuiltInCategory builtInCategory)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(Family))
                .Where(e => FamilyHasCategory(e, builtInCategory))
                .Where(e => MatchesName(e, name)).FirstOrDefault() as Family;
        }

        public static Family FindFamilyByName(this Document document, string name)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(Family))
                .Where(e => MatchesName(e, name))
                .FirstOrDefault() as Family;
        }

        #region private

        /// <summary>
        /// For families the category comes from FamilyCategoryId; other elements fall back to their
        /// Category.Id.
        /// </summary>
        private static bool FamilyHasCategory(Element element, BuiltInCategory builtInCategory)
        {
            if (element is Family family)
            {
                return family.FamilyCategoryId.AreEquals(builtInCategory);
            }
            return element.Category.Id.AreEquals(builtInCategory);
        }

        internal static bool MatchesName(Element element, string value)
        {
            // Case-insensitive ordinal comparison, so "Tray" matches "TRAY".
            return element.Name.Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}

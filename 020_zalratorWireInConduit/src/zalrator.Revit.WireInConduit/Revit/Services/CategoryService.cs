/*
 * Looks up a built-in category of a document, Lines by default, and its subcategories, and can
 * create a named subcategory under it. CreateSubCategory checks SelectSubCategory first, so
 * repeated calls with the same name in any letter case return the existing subcategory instead of
 * adding another. Creating one changes the document, so it needs an open transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CategoryService
    {
        public Category SelectCategory(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_Lines)
        {
            var document_categories = document.Settings.Categories;
            var parentCategory = document_categories[builtInCategory];
            return parentCategory;
        }

        public IEnumerable<Category> SelectSubCategories(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_Lines)
        {
            // Subcategories are filtered with OfType, so only Category entries of the parent's
            // collection are returned.
            return SelectCategory(document, builtInCategory)
                .SubCategories.OfType<Category>();
        }

        public Category SelectSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_Lines)
        {
            // Names compare case-insensitively in the invariant culture, so "Wire" and "WIRE"
            // match; the result is null when no subcategory has the name.
            return SelectSubCategories(document, builtInCategory)
                .FirstOrDefault(e => e.Name.Equals(subCategoryName, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public Category CreateSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_Lines)
        {
            var document_categories = document.Settings.Categories;

            var parentCategory = SelectCategory(document, builtInCategory);
            var subCategory = SelectSubCategory(document, subCategoryName, builtInCategory);

            if(subCategory == null)
            {
                // This step runs only when the lookup above found nothing, which keeps one
                // subcategory per name under the parent.
                subCategory = document_categories.NewSubcategory(parentCategory, subCategoryName);
            }

            return subCategory;
        }
    }
}

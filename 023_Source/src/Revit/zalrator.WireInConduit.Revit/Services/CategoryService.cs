/*
 * Looks up a built-in category in the document's settings, with conduit as the default, and finds
 * or creates a subcategory under it by name. CreateSubCategory first searches for a subcategory by
 * name and calls NewSubcategory only when none matches, so repeated calls with the same name
 * return the same subcategory. Creating one changes the document, which in Revit needs an open
 * transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CategoryService
    {
        public Category SelectCategory(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_Conduit)
        {
            return document.Settings.Categories.get_Item(builtInCategory);
        }
        public IEnumerable<Category> SelectSubCategories(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_Conduit)
        {
            // SubCategories is a name map, and OfType turns it into a typed sequence.
            return SelectCategory(document, builtInCategory).SubCategories.OfType<Category>();
        }

        public Category SelectSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_Conduit)
        {
            // The match ignores case and culture, so "Wires" finds "WIRES"; the first match wins,
            // and null means none.
            return SelectSubCategories(document, builtInCategory)
                .FirstOrDefault(e => e.Name.Equals(subCategoryName, System.StringComparison.InvariantCultureIgnoreCase));
        }
        public Category CreateSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_Conduit)
        {
            var categories = document.Settings.Categories;
            var conduitCategory = SelectCategory(document, builtInCategory);
            // Because the lookup ignores case, asking for "wires" when "Wires" exists returns the
            // existing one.
            var subCategory = SelectSubCategory(document, subCategoryName, builtInCategory);
            if (subCategory == null)
            {
                subCategory = categories.NewSubcategory(conduitCategory, subCategoryName);
            }
            return subCategory;
        }
    }
}

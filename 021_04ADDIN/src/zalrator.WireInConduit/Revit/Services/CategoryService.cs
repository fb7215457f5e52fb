/*
 * Looks up and creates subcategories under a built-in category, by default the electrical circuit
 * category. CreateSubCategory relies on SelectSubCategory, so an existing subcategory is returned
 * instead of a duplicate being added.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CategoryService
    {
        public Category SelectCategory(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_ElectricalCircuit)
        {
            return document
                .Settings
                .Categories[builtInCategory];
        }

        public IEnumerable<Category> SelectSubCategories(Document document, BuiltInCategory builtInCategory = BuiltInCategory.OST_ElectricalCircuit)
        {
            return SelectCategory(document, builtInCategory)
                .SubCategories
                .OfType<Category>();
        }

        public Category SelectSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_ElectricalCircuit)
        {
            // Matching ignores case under invariant culture, so "wires" finds an existing "Wires";
            // the result is null when nothing matches.
            return SelectSubCategories(document, builtInCategory)
                .FirstOrDefault(e => e.Name.Equals(subCategoryName, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public Category CreateSubCategory(Document document, string subCategoryName, BuiltInCategory builtInCategory = BuiltInCategory.OST_ElectricalCircuit)
        {
            var categories = document.Settings.Categories;
            var category = SelectCategory(document, builtInCategory);
            var subcategory = SelectSubCategory(document, subCategoryName, builtInCategory);
            // Only this branch changes the document and needs an open transaction; otherwise the
            // existing subcategory comes back unchanged.
            if (subcategory is null)
                subcategory = categories.NewSubcategory(category, subCategoryName);

            return subcategory;
        }
    }
}

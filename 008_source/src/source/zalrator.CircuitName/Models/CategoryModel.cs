/*
 * Plain pair of a prefix and a built-in category; the category stays BuiltInCategory.INVALID until
 * it is assigned.
 */
using Autodesk.Revit.DB;

namespace zalrator.CircuitName.Models
{
    public class CategoryModel
    {
        public string Prefix { get; set; }
        public BuiltInCategory BuiltInCategory { get; set; } = BuiltInCategory.INVALID;
    }
}

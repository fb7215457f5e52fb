/*
 * Turns each given built-in category into an ElementId, keeping input order; no arguments give an
 * empty array.
 */
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// BuiltInCategoryUtils
    /// </summary>
    public static class BuiltInCategoryUtils
    {
        public static ElementId[] GetElementIds(params BuiltInCategory[] builtInCategories)
        {
            return builtInCategories.OfType<BuiltInCategory>()
                .Select(e => new ElementId(e))
                .ToArray();
        }
    }
}

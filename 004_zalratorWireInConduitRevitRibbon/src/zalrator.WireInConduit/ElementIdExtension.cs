using Autodesk.Revit.DB;

namespace zalrator.WireInConduit
{
    public static class ElementIdExtension
    {
        /// <summary>
        /// The built-in category of a category id
        /// </summary>
        public static BuiltInCategory GetBuiltInCategory(this ElementId elementId)
        {
            return (BuiltInCategory)elementId.IntegerValue;
        }

        /// <summary>
        /// The value of the id (Revit 2024's Value, IntegerValue before)
        /// </summary>
        public static long GetValue(this ElementId elementId)
        {
            return elementId.Value;
        }
    }
}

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
    }
}

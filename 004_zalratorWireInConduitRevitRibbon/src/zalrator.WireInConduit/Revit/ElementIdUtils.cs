using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// ElementIdUtils: element ids from their stored values
    /// </summary>
    public static class ElementIdUtils
    {
        /// <summary>
        /// The element id of the value
        /// </summary>
        public static ElementId New(long value)
        {
            return new ElementId(value);
        }
    }
}

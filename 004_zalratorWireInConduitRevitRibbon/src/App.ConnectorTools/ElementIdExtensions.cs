using Autodesk.Revit.DB;

namespace App.ConnectorTools
{
    /// <summary>
    /// ElementIdExtensions
    /// </summary>
    internal static class ElementIdExtensions
    {
        /// <summary>
        /// True for the id of an element of the document (not invalid, not built in)
        /// </summary>
        public static bool IsGreaterThanInvalid(this ElementId elementId)
        {
            return elementId.Value > ElementId.InvalidElementId.Value;
        }

        /// <summary>
        /// True for the id of a built-in category or parameter (below the invalid id)
        /// </summary>
        public static bool IsLessThanInvalid(this ElementId elementId)
        {
            return elementId.Value < ElementId.InvalidElementId.Value;
        }
    }
}

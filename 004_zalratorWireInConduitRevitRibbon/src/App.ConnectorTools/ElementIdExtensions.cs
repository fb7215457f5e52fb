using Autodesk.Revit.DB;

namespace App.ConnectorTools
{
    internal static class ElementIdExtensions
    {
        /// <summary>
        /// An id that names an element (not null, not the invalid id)
        /// </summary>
        public static bool IsValid(this ElementId elementId) => elementId != null && elementId != ElementId.InvalidElementId;

        /// <summary>
        /// An id above the invalid id: an element's, not a built-in one (built-in parameters and categories are negative)
        /// </summary>
        public static bool IsGreaterThanInvalid(this ElementId elementId) => elementId != null && elementId.Value > ElementId.InvalidElementId.Value;

        /// <summary>
        /// True for the id of a built-in category or parameter (below the invalid id)
        /// </summary>
        public static bool IsLessThanInvalid(this ElementId elementId) => elementId != null && elementId.Value < ElementId.InvalidElementId.Value;
    }
}

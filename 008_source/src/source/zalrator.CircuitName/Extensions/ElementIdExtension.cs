/*
 * Extension helpers for ElementId: checks for null or InvalidElementId, and raw-value casts to the
 * built-in category and parameter enums.
 */
using Autodesk.Revit.DB;

namespace zalrator.CircuitName.Extensions
{
    public static class ElementIdExtension
    {
        /// <summary>
        /// Valid if elementId is not null and not ElementId.InvalidElementId
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public static bool IsValid(this ElementId elementId)
        {
            if (elementId is null) return false;
            return elementId != ElementId.InvalidElementId;
        }
        public static bool IsInvalid(this ElementId elementId)
        {
            // Returns true for a null id and for InvalidElementId.
            return !IsValid(elementId);
        }
        public static long GetValue(this ElementId elementId)
        {
            // ElementId.Value is a 64-bit number, hence the long return type.
            return elementId.Value;
        }
        public static BuiltInCategory GetBuiltInCategory(this ElementId elementId)
        {
            // The cast does not check the value; the id of an ordinary element gives an enum value
            // that matches no named member, and no error is raised.
            return (BuiltInCategory)GetValue(elementId);
        }
        public static BuiltInParameter GetBuiltInParameter(this ElementId elementId)
        {
            return (BuiltInParameter)GetValue(elementId);
        }
    }
}

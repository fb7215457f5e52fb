/*
 * Two ElementId checks: IsNullOrInvalid is true for a null reference or InvalidElementId, while
 * IsInvalid is true only for the sentinel.
 */
using Autodesk.Revit.DB;

namespace zalrator.ConduitMaterial.Extensions
{
    public static class ElementIdExtension
    {
        public static bool IsNullOrInvalid(this ElementId elementId)
        {
            return elementId == null | elementId == ElementId.InvalidElementId;
        }
        public static bool IsInvalid(this ElementId elementId)
        {
            return elementId == ElementId.InvalidElementId;
        }
    }
}

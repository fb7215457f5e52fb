using System;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    internal static class UtilDouble
    {
        public static bool IsAlmostEqualTo(double value, double other, double tolerance)
        {
            return Math.Abs(value - other) <= tolerance;
        }
    }
}

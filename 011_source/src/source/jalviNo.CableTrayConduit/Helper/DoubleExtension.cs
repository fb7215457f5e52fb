/*
 * Compares two doubles within an absolute tolerance, 1e-9 by default, so 1.0 and 1.0000000005
 * count as equal.
 */
using System;
using Autodesk.Revit.DB;

namespace CableTrayConduit
{
    internal static class DoubleExtensions
    {
        public static bool IsAlmostEqual(this double num, double compare, double tolerance = 0.000000001)
        {
            return Math.Abs(num - compare) <= tolerance;
        }
    }
}

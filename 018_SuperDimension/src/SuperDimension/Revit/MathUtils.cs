/*
 * Treats two directions as parallel, in either sense, when the absolute dot product reaches 1
 * minus Revit's minimum thickness; this assumes unit vectors.
 */
using System;

namespace Autodesk.Revit.DB
{
    public static class MathUtils
    {
        /// <summary>
        /// Parallel
        /// </summary>
        public static bool Parallel(this XYZ a, XYZ b)
        {
            return Math.Abs(a.DotProduct(b)) >= 1.0 - Autodesk.Revit.ApplicationServices.Application.MinimumThickness;
        }
    }
}

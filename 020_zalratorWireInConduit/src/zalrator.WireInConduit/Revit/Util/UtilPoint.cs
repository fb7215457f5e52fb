/*
 * Cleans point lists that form a closed loop: near-duplicate points are dropped first, then points
 * whose neighbouring segments are parallel, with indexes wrapping past the end. IsParallel and
 * ToAngle compare the directions of two consecutive segments.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    internal static class UtilPoint
    {
        /// <summary>
        /// Keeps a point only if it differs from the last kept one by XYZ.IsAlmostEqualTo, then
        /// drops the last point when it repeats the first. The list must not be empty, because Last
        /// and First are called on the result.
        /// </summary>
        public static List<XYZ> RemoveAlmostEqual(this List<XYZ> points)
        {
            // Remove All equals
            List<XYZ> pts = new List<XYZ>();
            foreach (var item in points)
            {
                if (pts.Count > 0)
                    if (pts.Last().IsAlmostEqualTo(item))
                        continue;

                pts.Add(item);
            }
            if (pts.Last().IsAlmostEqualTo(pts.First()))
            {
                pts.RemoveAt(pts.Count - 1);
            }
            return pts;
        }

        public static List<XYZ> RemoveAlmostEqualParallel(this List<XYZ> points)
        {
            points = points.RemoveAlmostEqual();

            List<XYZ> pts = new List<XYZ>();
            int count = points.Count;
            // Point i is dropped when direction i→i+1 is parallel to i+1→i+2; modulo wraps the
            // last two triples round to the start of the list.
            for (int i = 0; i < count; i++)
            {
                var point1 = points[i % count];
                var point2 = points[(i + 1) % count];
                var point3 = points[(i + 2) % count];
                if (!IsParallel(point1, point2, point3))
                    pts.Add(point1);
            }
            return pts;

        }


        public static bool IsParallel(XYZ p1, XYZ p2, XYZ p3)
        {
            var xyz1 = (p1 - p2).Normalize();
            var xyz2 = (p2 - p3).Normalize();
            // The cross product of the unit directions is zero for the same or opposite direction,
            // so a reversal also counts as parallel.
            return xyz1.CrossProduct(xyz2).IsZeroLength();
        }

        // angle between p1p2 and p2p3 in radians
        public static double ToAngle(XYZ p1, XYZ p2, XYZ p3)
        {
            XYZ v1 = p2.Subtract(p1).Normalize();
            XYZ v2 = p3.Subtract(p2).Normalize();

            // AngleTo gives 0 for a straight continuation and up to π for a full reversal.
            return v1.AngleTo(v2);
        }
    }
}

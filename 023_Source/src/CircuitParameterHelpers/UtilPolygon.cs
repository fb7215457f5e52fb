using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// XYZ List Extension
    /// </summary>
    internal static class PolygonExtensions
    {
        /// <summary>
        /// Remove consecutive duplicated points and the Last item if IsAlmostEqualTo the First item
        /// </summary>
        public static List<XYZ> RemoveDuplicateVertices(this List<XYZ> points)
        {
            var result = new List<XYZ>();

            foreach (var point in points)
            {
                // Only consecutive near-equal points are dropped, using XYZ.IsAlmostEqualTo with
                // its default tolerance.
                if (result.Count() <= 0 || result.Last().IsAlmostEqualTo(point) == false)
                    result.Add(point);
            }

            // Throws on empty input. A last point matching the first is dropped because the loop
            // is treated as closed; a single point therefore becomes an empty list.
            if (result.Last().IsAlmostEqualTo(result.First()))
                result.RemoveAt(result.Count - 1);

            return result;
        }

        /// <summary>
        /// Remove points that are collinear.
        /// </summary>
        public static List<XYZ> RemoveCollinearVertices(this List<XYZ> points)
        {
            points = RemoveDuplicateVertices(points);

            var result = new List<XYZ>();
            // Indices wrap so the last vertices are tested against the start. Each kept point is
            // the middle of its triple, so output begins at original vertex 1 and ends with vertex
            // 0.
            for (int count = points.Count, i = 0; i < count; i++)
            {
                var first = points[i % count];
                var second = points[(i + 1) % count];
                var third = points[(i + 2) % count];
                if (AreCollinear(first, second, third))
                    continue;
                result.Add(second);
            }

            return result;
        }

        /// <summary>
        ///  Points are collinear if the projections are on the same line. eg. (1, 1), (2, 2), (3, 3).
        /// </summary>
        public static bool AreCollinear(XYZ first, XYZ second, XYZ third)
        {
            // Normalizing makes the zero-cross test independent of segment length. A segment that
            // doubles back also counts as collinear, since antiparallel directions cross to zero.
            var direction1 = (first - second).Normalize();
            var direction2 = (second - third).Normalize();
            return direction1.CrossProduct(direction2).IsZeroLength();
        }

        /// <summary>
        /// Angle between the two segments
        /// </summary>
        public static double GetAngle(XYZ first, XYZ second, XYZ third)
        {
            var direction1 = second.Subtract(first).Normalize();
            var direction2 = third.Subtract(second).Normalize();
            // 0 for a straight continuation, up to π for a full reversal.
            return direction1.AngleTo(direction2);
        }
    }
}

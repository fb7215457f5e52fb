/*
 * Builds Revit curve geometry for outlines in planes parallel to XY: single lines, full circles,
 * regular polygons, rectangles and a set of corner arcs for a triangle, and deletes the curve
 * elements of a view. The circle, polygon and square helpers keep the centre's Z, while the
 * two-corner rectangle flattens to Z = 0. CreateTriangleArcFill calls CurveArcTriangle once per
 * vertex, rotating which point is the arc centre.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    internal static class UtilCurve
    {
        /// <summary>
        /// Deletes every CurveElement visible in the view, such as detail or model lines;
        /// doc.Delete needs an open transaction.
        /// </summary>
        private static void DeleteCurveElements(View view)
        {
            var doc = view.Document;
            var ids = new FilteredElementCollector(doc, view.Id)
                .WherePasses(new ElementClassFilter(typeof(CurveElement)))
                .ToElementIds()
                .ToList();
            doc.Delete(ids);
        }

        public static Curve CreateCurve(XYZ endpoint1, XYZ endpoint2)
        {
            var line = Line.CreateBound(endpoint1, endpoint2);
            return line;
        }

        public static Curve CreateCircle(XYZ center, double radius)
        {
            // Sweeps 0 to 2π with the X and Y axes, giving a full circle in the plane through
            // center parallel to XY.
            var circle = Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            return circle;
        }

        /// <summary>
        /// length is the number of sides; vertices lie on a circle of the given radius around
        /// center, and length 0 returns an empty array.
        /// </summary>
        public static CurveArray CreatePolygon(XYZ center, double radius, int length = 3, double startAngle = 0)
        {
            var curveArray = new CurveArray();

            var angleStep = 2 * Math.PI / length;
            // Offsets are subtracted from center, so the -π/2 start puts the first vertex straight
            // above center; for length 3 the vertices fall at the top, lower left and lower right.
            var StartAngle = -Math.PI / 2 + startAngle;

            for (int i = 0; i < length; i++)
            {
                var rP1 = new XYZ(radius * Math.Cos(StartAngle + angleStep * i), radius * Math.Sin(StartAngle + angleStep * i), 0);
                // The end of side i is the start of side i + 1, and the last side ends 2π past the
                // first vertex, which closes the loop.
                var rP2 = new XYZ(radius * Math.Cos(StartAngle + angleStep * (i + 1)), radius * Math.Sin(StartAngle + angleStep * (i + 1)), 0);

                var p1 = center.Subtract(rP1);
                var p2 = center.Subtract(rP2);

                var curve = Line.CreateBound(p1, p2);

                curveArray.Append(curve);
            }

            return curveArray;
        }

        /// <summary>
        /// A square of side 2 × radius, with corners in the order lower left, upper left, upper
        /// right, lower right.
        /// </summary>
        public static CurveArray CreateRectangle(XYZ center, double radius)
        {
            var curveArray = new CurveArray();

            var p1 = center.Subtract(new XYZ(radius, radius, 0));
            var p2 = center.Subtract(new XYZ(radius, -radius, 0));
            var p3 = center.Subtract(new XYZ(-radius, -radius, 0));
            var p4 = center.Subtract(new XYZ(-radius, radius, 0));

            curveArray.Append(Line.CreateBound(p1, p2));
            curveArray.Append(Line.CreateBound(p2, p3));
            curveArray.Append(Line.CreateBound(p3, p4));
            curveArray.Append(Line.CreateBound(p4, p1));

            return curveArray;
        }
        /// <summary>
        /// An axis-aligned rectangle with endpoint1 and endpoint2 as opposite corners; their Z
        /// values are dropped.
        /// </summary>
        public static CurveArray CreateRectangle(XYZ endpoint1, XYZ endpoint2)
        {
            var curveArray = new CurveArray();
            var p1 = new XYZ(endpoint1.X, endpoint1.Y, 0);
            var p2 = new XYZ(endpoint1.X, endpoint2.Y, 0);
            var p3 = new XYZ(endpoint2.X, endpoint2.Y, 0);
            var p4 = new XYZ(endpoint2.X ,endpoint1.Y, 0);

            curveArray.Append(Line.CreateBound(p1, p2));
            curveArray.Append(Line.CreateBound(p2, p3));
            curveArray.Append(Line.CreateBound(p3, p4));
            curveArray.Append(Line.CreateBound(p4, p1));

            return curveArray;
        }

        /// <summary>
        /// Up to three separate arcs, one centred at each vertex; a vertex whose span is above 90°
        /// is skipped, and the arcs are not joined into a loop here.
        /// </summary>
        public static CurveArray CreateTriangleArcFill(XYZ p1, XYZ p2, XYZ p3)
        {
            var curveArray = new CurveArray();
            var curve = CurveArcTriangle(p1, p2, p3);
            if (curve != null) curveArray.Append(curve);
            curve = CurveArcTriangle(p2, p3, p1);
            if (curve != null) curveArray.Append(curve);
            curve = CurveArcTriangle(p3, p1, p2);
            if (curve != null) curveArray.Append(curve);
            return curveArray;
        }

        /// <summary>
        /// Direction of b as seen from a in the XY plane, in radians from -π to π.
        /// </summary>
        private static double GetAngle(XYZ a, XYZ b)
        {
            return Math.Atan2(b.Y - a.Y, b.X - a.X);
        }
        /// <summary>
        /// Arc centred at p1 spanning the angle between the directions to p2 and p3, or null when
        /// that span exceeds π/2.
        /// </summary>
        private static Curve CurveArcTriangle(XYZ p1, XYZ p2, XYZ p3)
        {
            var middle = (p1 + p2 + p3) / 3;

            var angle01 = GetAngle(p1, p3);
            var angle02 = GetAngle(p1, p2);


            var endAngle = Math.Max(angle01, angle02);
            var startAngle = Math.Min(angle01, angle02);

            // A raw difference above π means the span crosses the ±π seam; e.g. angles 170° and
            // -170° become start 170° and end 190°, a 20° arc instead of 340°.
            if (Math.Abs(angle01 - angle02) > Math.PI)
            {
                startAngle = endAngle;
                endAngle = startAngle - (Math.Abs(angle01 - angle02) - Math.PI * 2);
            }

            if (Math.Abs(startAngle - endAngle) > Math.PI / 2) return null;

            // The default radius is the distance from p1 to the triangle's centroid.
            var radius = p1.DistanceTo(middle);
            var distancePP = p1.DistanceTo(p2);
            var distancePP1 = p2.DistanceTo(p3);
            var distancePP2 = p3.DistanceTo(p1);

            distancePP *= distancePP;
            distancePP1 *= distancePP1;
            distancePP2 *= distancePP2;

            // Compares the largest squared side with the sum of the other two, the law of cosines
            // test for an obtuse triangle; when two sides tie for largest, both are left out of
            // the sum.
            var max = Math.Max(Math.Max(distancePP, distancePP1), distancePP2);
            double sum = 0;
            if (max != distancePP) sum += distancePP;
            if (max != distancePP1) sum += distancePP1;
            if (max != distancePP2) sum += distancePP2;

            // For an obtuse triangle the radius becomes the shorter side touching p1.
            if (max > sum)
            {
                radius = Math.Min(p1.DistanceTo(p2), p1.DistanceTo(p3));
            }

            return Arc.Create(p1, radius, startAngle, endAngle, XYZ.BasisX, XYZ.BasisY);
        }
    }
}

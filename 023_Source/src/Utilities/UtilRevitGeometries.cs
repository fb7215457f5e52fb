/*
 * Builds planar Revit curves for simple sketch shapes: a line, a full circle, regular polygons,
 * squares and rectangles as closed line loops, and arcs at a triangle's corners. Circles and arcs
 * lie in a horizontal plane through their centre, and rectangles are flattened to Z = 0.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal static class CurveGeometry
    {
        public static Curve CreateLine(XYZ start, XYZ end)
        {
            return Line.CreateBound(start, end);
        }
        public static Curve CreateCircle(XYZ center, double radius)
        {
            return Arc.Create(center, radius, 0.0d, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);
        }
        public static CurveArray CreatePolygonCurves(XYZ center, double radius, int sides = 3, double rotation = 0.0d)
        {
            CurveArray curves = new CurveArray();
            // With sides = 0 the loop never runs and an empty array comes back.
            double step = 2.0 * Math.PI / sides;
            // Each vertex is the center minus its offset, so the -π/2 start puts the first vertex
            // directly above the center on +Y. With sides = 4 and no rotation, the vertices run
            // top, left, bottom, right.
            double startAngle = -Math.PI / 2.0 + rotation;
            for (int i = 0; i < sides; i++)
            {
                XYZ offsetStart = new XYZ(radius * Math.Cos(startAngle + step * i), radius * Math.Sin(startAngle + step * i), 0.0d);
                XYZ offsetEnd = new XYZ(radius * Math.Cos(startAngle + step * (i + 1)), radius * Math.Sin(startAngle + step * (i + 1)), 0.0d);
                XYZ pointStart = center.Subtract(offsetStart);
                XYZ pointEnd = center.Subtract(offsetEnd);
                Line line = Line.CreateBound(pointStart, pointEnd);
                curves.Append(line);
            }
            return curves;
        }
        public static CurveArray CreateSquareCurves(XYZ center, double halfSize)
        {
            CurveArray curves = new CurveArray();
            // Relative to the center, the corners run (-h,-h), (-h,+h), (+h,+h), (+h,-h), and each
            // line ends where the next one starts.
            XYZ p1 = center.Subtract(new XYZ(halfSize, halfSize, 0.0d));
            XYZ p2 = center.Subtract(new XYZ(halfSize, -halfSize, 0.0d));
            XYZ p3 = center.Subtract(new XYZ(-halfSize, -halfSize, 0.0d));
            XYZ p4 = center.Subtract(new XYZ(-halfSize, halfSize, 0.0d));
            curves.Append(Line.CreateBound(p1, p2));
            curves.Append(Line.CreateBound(p2, p3));
            curves.Append(Line.CreateBound(p3, p4));
            curves.Append(Line.CreateBound(p4, p1));
            return curves;
        }
        public static CurveArray CreateRectangleCurves(XYZ min, XYZ max)
        {
            CurveArray curves = new CurveArray();
            // Only the X and Y of min and max are used, so the loop sits at Z = 0 whatever their
            // heights.
            XYZ p1 = new XYZ(min.X, min.Y, 0.0d);
            XYZ p2 = new XYZ(min.X, max.Y, 0.0d);
            XYZ p3 = new XYZ(max.X, max.Y, 0.0d);
            XYZ p4 = new XYZ(max.X, min.Y, 0.0d);
            curves.Append(Line.CreateBound(p1, p2));
            curves.Append(Line.CreateBound(p2, p3));
            curves.Append(Line.CreateBound(p3, p4));
            curves.Append(Line.CreateBound(p4, p1));
            return curves;
        }
        public static CurveArray CreateTriangleArcs(XYZ p1, XYZ p2, XYZ p3)
        {
            CurveArray curves = new CurveArray();
            // Each corner is passed with its two neighbours. Corners that yield no arc are left
            // out, so the array holds zero to three arcs.
            Curve arc = CreateCornerArc(p1, p2, p3);
            if (arc != null) curves.Append(arc);
            arc = CreateCornerArc(p2, p3, p1);
            if (arc != null) curves.Append(arc);
            arc = CreateCornerArc(p3, p1, p2);
            if (arc != null) curves.Append(arc);
            return curves;
        }
        private static double GetAngle(XYZ from, XYZ to)
        {
            return Math.Atan2(to.Y - from.Y, to.X - from.X);
        }
        private static Curve CreateCornerArc(XYZ corner, XYZ next, XYZ previous)
        {
            XYZ centroid = (corner + next + previous) / 3.0;
            double anglePrevious = GetAngle(corner, previous);
            double angleNext = GetAngle(corner, next);
            double endAngle = Math.Max(anglePrevious, angleNext);
            double startAngle = Math.Min(anglePrevious, angleNext);
            // A gap over π means the short sweep crosses the ±π seam of Atan2. With directions
            // 170° and -170°, start becomes 170° and end 170 - (340 - 360) = 190°, a 20° sweep, so
            // end stays above start as Arc.Create requires.
            if (Math.Abs(anglePrevious - angleNext) > Math.PI)
            {
                startAngle = endAngle;
                endAngle = startAngle - (Math.Abs(anglePrevious - angleNext) - 2.0 * Math.PI);
            }

            // Corners wider than 90° get no arc.
            if (Math.Abs(startAngle - endAngle) > Math.PI / 2.0) return null;

            double radius = corner.DistanceTo(centroid);
            double sideA = corner.DistanceTo(next);
            double sideB = next.DistanceTo(previous);
            double sideC = previous.DistanceTo(corner);
            sideA *= sideA;
            sideB *= sideB;
            sideC *= sideC;
            // Compares squared sides as in the law of cosines: if the largest square exceeds the
            // sum of the others, the triangle is obtuse, and the radius drops to the shorter
            // adjacent side. Sides tied for largest are all left out of the sum, so an equilateral
            // triangle also takes this branch with others = 0.
            double largest = Math.Max(Math.Max(sideA, sideB), sideC);
            double others = 0.0;
            if (largest != sideA) others += sideA;
            if (largest != sideB) others += sideB;
            if (largest != sideC) others += sideC;

            if (largest > others)
            {
                radius = Math.Min(corner.DistanceTo(next), corner.DistanceTo(previous));
            }

            return Arc.Create(corner, radius, startAngle, endAngle, XYZ.BasisX, XYZ.BasisY);
        }
    }
}

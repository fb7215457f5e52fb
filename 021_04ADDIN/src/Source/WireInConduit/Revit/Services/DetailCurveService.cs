/*
 * Extends detail curves of the same line style to the points where their lines cross in plan,
 * adding short detail lines and marker circles. JoinCurves groups the CurveElements by line style.
 * Inside one transaction it passes each group's geometry to ExtendCurves. ExtendCurves tests every
 * pair with Intesect and IsBetween and draws the new elements through NewDetailCurve and
 * NewDetailCircle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public class DetailCurveService
    {
        public void JoinCurves(Document document, View view, IEnumerable<Element> elements)
        {
            // Non-curve elements are dropped, and grouping by LineStyle id means a curve is only
            // ever paired with curves of the same style.
            var curves = elements
                .Where(e => e is CurveElement)
                .Cast<CurveElement>()
                .GroupBy(e => e.LineStyle.Id)
                .ToDictionary(i => i.Key, i => i.ToList());

            using (Transaction transaction = new Transaction(document))
            {
                // Revit allows element creation only inside an open transaction. If any group
                // throws, the transaction is disposed uncommitted and the whole batch is rolled
                // back.
                transaction.Start("TransactionName");
                foreach (var item in curves)
                {
                    var items = item.Value.Select(e => e.GeometryCurve).ToList();
                    var newCurves = ExtendCurves(document, view, items);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Each unordered pair (i &lt; j) is tested once, so 4 curves give 6 tests. Where a segment
        /// does not already reach the crossing, a line is drawn from its nearest end to the
        /// crossing. The returned list holds the new lines and circles.
        /// </summary>
        private IList<DetailCurve> ExtendCurves(Document document, View view, List<Curve> curves)
        {
            var result = new List<DetailCurve>();
            var count = curves.Count();
            for (int i = 0; i < count - 1; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    var curve1 = curves[i];
                    var curve2 = curves[j];

                    if (Intesect(curve1, curve2, out XYZ intersectionPoint))
                    {
                        // Only the curve1 branch marks the crossing with circles of radius 0.05
                        // and 0.025 internal units; the curve2 branch below draws just the line.
                        if(IsBetween(curve1, intersectionPoint) == false)
                        {
                            // For a line, Tessellate yields its two endpoints, so this picks the
                            // end nearer the crossing.
                            XYZ extendPoint = curve1.Tessellate().OrderBy(p => p.DistanceTo(intersectionPoint)).First();
                            // The lower bound skips extensions shorter than Revit accepts. The
                            // upper bound drops crossings beyond 1e9 units, which nearly parallel
                            // lines can produce.
                            if (intersectionPoint.DistanceTo(extendPoint) > document.Application.ShortCurveTolerance && intersectionPoint.DistanceTo(extendPoint) < 1e9)
                            {
                                var newCurve = NewDetailCurve(document, view, intersectionPoint, extendPoint);
                                result.Add(newCurve);
                                newCurve.LineStyle = (document.GetElement(curve1.Reference.ElementId) as CurveElement).LineStyle;

                                var c1 = NewDetailCircle(document, view, intersectionPoint, 0.05);
                                var c2 = NewDetailCircle(document, view, intersectionPoint, 0.025);

                                result.Add(c1);
                                result.Add(c2);

                                c1.LineStyle = newCurve.LineStyle;
                                c2.LineStyle = newCurve.LineStyle;
                            }
                        }
                        if (IsBetween(curve2, intersectionPoint) == false)
                        {
                            XYZ extendPoint = curve2.Tessellate().OrderBy(p => p.DistanceTo(intersectionPoint)).First();
                            if (intersectionPoint.DistanceTo(extendPoint) > document.Application.ShortCurveTolerance && intersectionPoint.DistanceTo(extendPoint) < 1e9)
                            {
                                var newCurve = NewDetailCurve(document, view, intersectionPoint, extendPoint);
                                newCurve.LineStyle = (document.GetElement(curve2.Reference.ElementId) as CurveElement).LineStyle;
                                result.Add(newCurve);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Treats both curves as infinite lines through their endpoints in the XY plane, writes
        /// each as a·x + b·y = c and solves with Cramer's rule. Example: a from (0,0) to (1,0)
        /// gives 0, -1, 0; b from (2,-1) to (2,1) gives 2, 0, 4; det = 2, so the crossing is
        /// (2,0,0). Z is always 0 and arcs count as their chords. When |det| is not above tolerance
        /// (parallel lines) it returns false and leaves xyz at zero.
        /// </summary>
        public bool Intesect(Curve a, Curve b, out XYZ xyz, double tolerance = 1E-09)
        {
            xyz = XYZ.Zero;
            var p1 = a.GetEndPoint(0);
            var p2 = a.GetEndPoint(1);
            var p3 = b.GetEndPoint(0);
            var p4 = b.GetEndPoint(1);

            double a1 = p2.Y - p1.Y;
            double b1 = p1.X - p2.X;
            double c1 = a1 * p1.X + b1 * p1.Y;
            double a2 = p4.Y - p3.Y;
            double b2 = p3.X - p4.X;
            double c2 = a2 * p3.X + b2 * p3.Y;
            double det = a1 * b2 - a2 * b1;
            bool intersecting = Math.Abs(det) > tolerance;
            if (intersecting)
            {
                xyz = new XYZ((b2 * c1 - b1 * c2) / det, (a1 * c2 - a2 * c1) / det, 0);
            }
            return intersecting;
        }

        /// <summary>
        /// True when the point lies past the start in the curve's direction (dot product above
        /// tolerance) and no farther from the start than the end is. Example: for curve
        /// (0,0)-(1,0), (0.5,0) gives true and (2,0) gives false. A point exactly at the start
        /// gives dot 0 and so false.
        /// </summary>
        public bool IsBetween(Curve curve, XYZ point, double tolerance = 1E-09)
        {
            var result = false;

            var _p1 = curve.GetEndPoint(0);
            var _p2 = curve.GetEndPoint(1) - _p1;
            var _pt = point - _p1;

            var dot = _p2.DotProduct(_pt);
            var len = (_pt.GetLength() <= _p2.GetLength());
            if(dot > tolerance && len == true)
            {
                result = true;
            }

            return result;
        }
        public DetailCurve NewDetailCurve(Document document, View view, XYZ endpoint1, XYZ endpoint2, GraphicsStyle graphicsStyle = null)
        {
            var newDetailCurve = document.Create.NewDetailCurve(
                view,
                Line.CreateBound(endpoint1, endpoint2));

            if (graphicsStyle is object)
                newDetailCurve.LineStyle = graphicsStyle;

            return newDetailCurve;
        }
        /// <summary>
        /// Draws a full circle as one arc from 0 to 2π in the plane of the X and Y axes around
        /// center.
        /// </summary>
        public DetailCurve NewDetailCircle(Document document, View view, XYZ center, double radius, GraphicsStyle graphicsStyle = null)
        {
            var newDetailCurve = document.Create.NewDetailCurve(
                view,
                Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));

            if (graphicsStyle is object)
                newDetailCurve.LineStyle = graphicsStyle;

            return newDetailCurve;
        }
    }
}

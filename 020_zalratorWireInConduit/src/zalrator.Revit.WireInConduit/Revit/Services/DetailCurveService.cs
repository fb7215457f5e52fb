/*
 * Draws detail lines in a view that extend curve elements to where they would meet other curves of
 * the same line style. JoinCurves groups the given elements by line style and, inside one
 * transaction, passes each group's geometry to ExtendCurves. ExtendCurves tests every pair with
 * Intesect, a 2D infinite-line intersection in XY. When a curve's own span does not reach the
 * intersection, as judged by IsBetween, it draws a detail line from the nearest tessellation point
 * of that curve to the intersection; the first curve of a pair also gets two concentric circles
 * there. NewDetailCurve and NewDetailCircle create the elements and can set a line style.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class DetailCurveService
    {
        public void JoinCurves(Document document, View view, IEnumerable<Element> elements)
        {
            // Non-curve elements are dropped, and grouping by line style id means only curves of
            // the same style are paired with each other.
            var elementDictionary = elements.Where(e => e is CurveElement).Cast<CurveElement>()
                .GroupBy(e => e.LineStyle.Id).ToDictionary(i => i.Key, i => i.ToList());

            using (Transaction  transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");
                foreach (var item in elementDictionary)
                {
                    // Only geometry is passed on; ExtendCurves later reaches each curve's element
                    // through its Reference to copy the line style.
                    var curves = item.Value.Select(e => e.GeometryCurve).ToList();
                    ExtendCurves(document, view, curves);
                }
                transaction.Commit();
            }
        }

        private IList<DetailCurve> ExtendCurves(Document document, View view, List<Curve> curves)
        {
            var detailCurves = new List<DetailCurve>();
            var size = curves.Count();
            // Each unordered pair is checked once because j starts after i; for three curves the
            // pairs are (0,1), (0,2) and (1,2). A curve that meets several others gets one
            // extension per meeting.
            for (int i = 0; i < size - 1; i++)
            {
                for (int j = i + 1; j < size; j++)
                {
                    var curveA = curves[i];
                    var curveB = curves[j];
                    // Parallel pairs, whose determinant is within 1e-9, are skipped.
                    if (Intesect(curveA, curveB, out XYZ point, 1e-9))
                    {
                        var dotA = point.DotProduct(curveA.GetEndPoint(1) - curveA.GetEndPoint(0));
                        var dotB = point.DotProduct(curveB.GetEndPoint(1) - curveB.GetEndPoint(0));

                        // Only a point that lies off curve A needs an extension; if the point is
                        // already on the curve, nothing is drawn for A.
                        if (!IsBetween(curveA, point))
                        {
                            // For a line, the closest tessellation point is the nearer endpoint,
                            // so the extension starts where the curve ends. Example: curve A from
                            // (0,0) to (1,0) with point (3,0) gives reference (1,0) and a new line
                            // of length 2.
                            var referencePoint = curveA.Tessellate().OrderBy(p => p.DistanceTo(point)).First();
                            // The lower bound keeps the segment above the application's short
                            // curve tolerance, which Line.CreateBound needs; the 1e9 bound skips
                            // points lying extremely far away.
                            if (point.DistanceTo(referencePoint) > document.Application.ShortCurveTolerance && point.DistanceTo(referencePoint) < 1e9)
                            {
                                var detailCurve = NewDetailCurve(document, view, point, referencePoint);
                                detailCurves.Add(detailCurve);
                                // The extension takes the line style of curve A's own element
                                // instead of the style Revit assigns.
                                detailCurve.LineStyle = (document.GetElement((curveA.Reference.ElementId)) as CurveElement).LineStyle;

                                {
                                    // Two circles, with radii 5e-02 and 2.5e-02, centred on the
                                    // intersection mark it; only curve A's extension gets this
                                    // marker.
                                    var detailCircle = NewDetailCircle(document, view, point, 5e-02);
                                    var detailCircle2 = NewDetailCircle(document, view, point, 2.5e-02);

                                    detailCurves.Add(detailCircle);
                                    detailCurves.Add(detailCircle2);

                                    detailCircle.LineStyle = detailCurve.LineStyle;
                                    detailCircle2.LineStyle = detailCurve.LineStyle;
                                }
                            }                            
                        }

                        // Curve B goes through the same extension test but gets no circles.
                        if (!IsBetween(curveB, point))
                        {
                            var referencePoint = curveB.Tessellate().OrderBy(p => p.DistanceTo(point)).First();
                            if (point.DistanceTo(referencePoint) > document.Application.ShortCurveTolerance && point.DistanceTo(referencePoint) < 1e9)
                            {
                                var detailCurve = NewDetailCurve(document, view, point, referencePoint);
                                detailCurve.LineStyle = (document.GetElement(curveB.Reference.ElementId) as CurveElement).LineStyle;
                                detailCurves.Add(detailCurve);
                            }
                        }
                    }
                }
            }

            return detailCurves;
        }

        /// <summary>
        /// Treats both curves as infinite lines through their endpoints in the XY plane, each
        /// written as A·x + B·y = C, and solves the pair by Cramer's rule. Z is ignored and the
        /// result has Z 0. Example: a from (0,0) to (1,0) and b from (2,-1) to (2,1) give det 2 and
        /// point (2,0).
        /// </summary>
        public bool Intesect(Curve a, Curve b, out XYZ xyz, double tolerance = 1e-9)
        {
            xyz = XYZ.Zero;

            var a1 = a.GetEndPoint(0);
            var a2 = a.GetEndPoint(1);
            var b1 = b.GetEndPoint(0);
            var b2 = b.GetEndPoint(1);
            double a1A = a2.Y - a1.Y;
            double a1B = a1.X - a2.X;
            double a1C = a1A * a1.X + a1B * a1.Y;

            double a2A = b2.Y - b1.Y;
            double a2B = b1.X - b2.X;
            double a2C = a2A * b1.X + a2B * b1.Y;

            double det = (a1A * a2B) - (a2A * a1B);
            bool find = (Math.Abs(det) > tolerance);

            if (find)
            {
                xyz = new XYZ(((a2B * a1C) - (a1B * a2C)) / det,
                    ((a1A * a2C) - (a2A * a1C)) / det,
                    0);
            }

            return find;
        }

        /// <summary>
        /// A point passes when its offset from the start points forward along the start-to-end
        /// vector and is no longer than that vector. Only the endpoints are used, and the point is
        /// assumed to lie on the curve's line, as Intesect's result does. Example: for (0,0)–(1,0),
        /// (0.5,0) passes, (1.5,0) fails on length and (-0.5,0) fails on the dot product.
        /// </summary>
        public bool IsBetween(Curve curve, XYZ point, double tolerance = 1e-9)
        {
            bool isBetween = false;
            var p1 = curve.GetEndPoint(0);
            XYZ line = curve.GetEndPoint(1) - p1;
            XYZ temp = (point - p1);
            double dot1 = line.DotProduct(temp);
            if (dot1 >= -tolerance && line.GetLength() >= temp.GetLength())
                isBetween = true;

            return isBetween;
        }

        public DetailCurve NewDetailCurve(Document document, View view, XYZ endpoint1, XYZ endpoint2, GraphicsStyle graphicsStyle = null)
        {
            DetailCurve detailCurve = document.Create.NewDetailCurve(view, Line.CreateBound(endpoint1, endpoint2));

            // The style is set only when one is given; otherwise the new curve keeps the style
            // Revit assigns.
            if (graphicsStyle != null)
                detailCurve.LineStyle = graphicsStyle;

            return detailCurve;
        }

        public DetailCurve NewDetailCircle(Document document, View view, XYZ center, double radius, GraphicsStyle graphicsStyle = null)
        {
            // The arc runs a full turn from 0 to 2π in the plane of the X and Y axes around the
            // centre.
            DetailCurve detailCurve = document.Create.NewDetailCurve(view, Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));

            if (graphicsStyle != null)
                detailCurve.LineStyle = graphicsStyle;

            return detailCurve;
        }
    }
}

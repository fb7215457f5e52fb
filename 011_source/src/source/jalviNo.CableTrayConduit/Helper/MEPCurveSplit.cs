/*
 * Splits an element driven by a location curve into two elements by copying it and trimming the
 * original and the copy to opposite ends of the curve. Two points are projected onto the curve;
 * the original keeps the span from the start to the lower parameter, and the copy keeps the span
 * from the higher parameter to the end, so any length between the points is dropped. The work runs
 * in a sub-transaction, which needs an already open transaction, and is rolled back on failure.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace CableTrayConduit
{
    internal static class ElementSplitExtensions
    {
        /// <summary>
        /// Split element to part
        /// </summary>
        public static bool TrySplitCurveElement<T>(this T element, XYZ pointA, XYZ pointB, out T elementSplit) where T : Element
        {
            // Stays null on every false return; only a committed split hands back the copy.
            elementSplit = default(T);

            if (element == null)
                return false;

            var locationCurve = element.Location as LocationCurve;
            if (locationCurve == null)
                return false;

            var curve = locationCurve.Curve;

            var intersectionA = curve.Project(pointA);
            var intersectionB = curve.Project(pointB);

            var parameterA = intersectionA.Parameter;
            var parameterB = intersectionB.Parameter;

            var startParameter = curve.GetEndParameter(0);
            var endParameter = curve.GetEndParameter(1);

            // Both projections must fall strictly inside the curve; a point projecting onto an
            // end, such as parameter 0 on a 0..10 line, rejects the split.
            if (parameterA <= startParameter || parameterA >= endParameter)
                return false;

            if (parameterB <= startParameter || parameterB >= endParameter)
                return false;

            using (var subTransaction = new SubTransaction(element.Document))
            {
                subTransaction.Start();

                try
                {
                    // The copy is placed at zero offset, so it starts as an exact overlay of the
                    // original.
                    var elementIdCopied = Autodesk.Revit.DB.ElementTransformUtils.CopyElement(element.Document, element.Id, XYZ.Zero).FirstOrDefault();
                    var elementCopied = element.Document.GetElement(elementIdCopied) as T;

                    // Example: on a line parameterized 0..10 with points projected at 7 and 3, the
                    // original is cut to 0..3 and the copy to 7..10.
                    var minParameter = parameterA < parameterB ? parameterA : parameterB;
                    var maxParameter = parameterA > parameterB ? parameterA : parameterB;

                    {
                        var curveA = curve.Clone();
                        curveA.MakeBound(startParameter, minParameter);
                        locationCurve.Curve = curveA;
                    }

                    {
                        var locationCurveCopied = elementCopied.Location as LocationCurve;
                        var curveB = curve.Clone();
                        curveB.MakeBound(maxParameter, endParameter);
                        locationCurveCopied.Curve = curveB;
                    }

                    elementSplit = elementCopied;
                }
                catch
                {
                    subTransaction.RollBack();
                    return false;
                }

                subTransaction.Commit();
            }

            return true;
        }

        public static bool TrySplitCurveElement<T>(this T element, XYZ pointA, out T elementSplit) where T : Element
        {
            // With one point, both bounds coincide, giving two pieces that meet at that point with
            // no gap.
            return element.TrySplitCurveElement(pointA, pointA, out elementSplit);
        }

        public static T SplitCurveElement<T>(this T element, XYZ pointA, XYZ pointB) where T : Element
        {
            // Returns null instead of false when the split is rejected or fails.
            if (element.TrySplitCurveElement(pointA, pointB, out var elementSplit)) return elementSplit; else return null;
        }

        public static T SplitCurveElement<T>(this T element, XYZ pointA) where T : Element
        {
            if (element.TrySplitCurveElement(pointA, out var elementSplit)) return elementSplit; else return null;
        }
    }
}

/*
 * Draws a three-point triangular figure of detail curves in a family document's active view. The
 * user picks a start point, a middle point and a final point. Cancelling any pick aborts. The
 * start-to-middle distance is checked against the application's short curve tolerance, and a
 * dialog reports both values when it is too short. The arcs come from
 * CurveGeometry.CreateTriangleArcs. Each created curve that has a graphics style parameter gets
 * that parameter set to 1, all in one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.UI;
using System;

namespace zalrator.WireInConduit
{
    public class LineDetailFamilyController : AppApplicationCommand
    {
        public LineDetailFamilyController(UIApplication uiapp) : base(uiapp) { }
        public void FamilyLineTriangle()
        {
            Document doc = GetDocument();
            // Returns silently in project documents, since FamilyCreate is used below.
            if (doc.IsFamilyDocument == false) return;
            View activeView = doc.ActiveView;

            XYZ pointStart = SelectPoint();
            if (pointStart == null) return;
            XYZ pointMiddle = SelectPoint();
            if (pointMiddle == null) return;
            XYZ pointFinal = SelectPoint();
            if (pointFinal == null) return;

            double tolerance = doc.Application.ShortCurveTolerance;
            double distance = pointStart.DistanceTo(pointMiddle);
            // Only the start-to-middle span is checked. Example: with a tolerance of 0.002 and
            // picks 0.001 apart, the dialog shows both numbers and nothing is created; the
            // middle-to-final span is not tested.
            if (tolerance > distance)
            {
                new TaskDialog(StringTable.Text538()) { MainInstruction = $"{StringTable.Text9()}{tolerance}{StringTable.Text6()}{distance}" }.Show();
                return;
            }

            using (Transaction transaction = new Transaction(doc))
            {
                _ = transaction.Start(nameof(FamilyLineTriangle));

                var curveArray = CurveGeometry.CreateTriangleArcs(pointStart, pointMiddle, pointFinal);

                var items = doc.FamilyCreate.NewDetailCurveArray(activeView, curveArray);
                foreach (Element item in items)
                {
                    var param = item.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE);
                    if (param != null)
                    {
                        param.Set(1);
                    }
                }

                _ = transaction.Commit();
            }
        }
        /// <summary>
        /// Any exception from PickPoint, including the user cancelling, becomes null, which the
        /// caller treats as an abort.
        /// </summary>
        XYZ SelectPoint()
        {
            var selection = GetSelection();
            try
            {
                return selection.PickPoint();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

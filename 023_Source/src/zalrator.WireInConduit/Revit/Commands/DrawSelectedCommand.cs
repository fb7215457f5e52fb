/*
 * Copies the line geometry of the current selection into a new drafting view as detail lines, then
 * opens that view. ConvertSelectionToDetailLines collects the selected elements and passes them to
 * DrawSelected. DrawSelected uses one transaction: CreateDrafting makes the view, and GetLines
 * walks each element's geometry as shown in the active view, recursing into instances. Each line
 * is then re-expressed in the active view's crop-box axes, flattened to Z = 0 and drawn by
 * CreateDetailCurveArray.
 */
using zalrator.WireInConduit.Revit.Extensions;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;

namespace CircuitParameterHelpers
{
    internal class DetailLineConverter
    {
        public void ConvertSelectionToDetailLines(UIApplication uiapp)
        {
            var document = uiapp.ActiveUIDocument.Document;
            var view = uiapp.ActiveUIDocument.ActiveView;
            var elementIds = uiapp.ActiveUIDocument.Selection.GetElementIds();
            // With nothing selected it returns before any transaction, so no empty drafting view
            // is created.
            if (elementIds.Count == 0) return;

            // This query is lazy, so elements are resolved only when DrawSelected enumerates them.
            var elements = elementIds.Select(e => document.GetElement(e));

            var detailCurveView = DrawSelected(
                document,
                view,
                elements
            );
            // The new view is made active only after its transaction has committed.
            uiapp.ActiveUIDocument.ActiveView = detailCurveView;
        }

        private ViewDrafting DrawSelected(
            Document document,
            View view,
            IEnumerable<Element> elements
        )
        {
            // The crop-box transform maps view coordinates to model coordinates. Zeroing its
            // origin and scaling its basis to 1 leaves only the rotation, so its inverse turns
            // model points into the view's right, up and depth axes without shifting them.
            var transform = view.CropBox.Transform;
            transform.Origin = new XYZ(0, 0, 0);
            transform = transform.ScaleBasis(1);

            var distanceTollerance = document.Application.ShortCurveTolerance;

            using (var t = new Transaction(document))
            {
                t.Start(Resources.StringTable.Text313());

                var detailView = CreateDrafting(document);

                foreach (var element in elements)
                {
                    var curves = GetLines(element, view);
                    foreach (var curve in curves)
                    {
                        // For a bound line, the first two tessellation points are its endpoints.
                        var pointA = curve.Tessellate()[0];
                        var pointB = curve.Tessellate()[1];

                        pointA = transform.Inverse.OfPoint(pointA);
                        pointB = transform.Inverse.OfPoint(pointB);

                        // Dropping the depth component projects both points onto the view plane,
                        // so (3, 4, 7) becomes (3, 4, 0).
                        pointA = pointA - pointA.Z * XYZ.BasisZ;
                        pointB = pointB - pointB.Z * XYZ.BasisZ;

                        // Segments that collapse below the short-curve tolerance after projection,
                        // such as a line pointing straight into the view, are skipped because
                        // Line.CreateBound rejects them.
                        if (pointA.DistanceTo(pointB) > distanceTollerance)
                        {
                            CreateDetailCurveArray(document, detailView, pointA, pointB);
                        }
                    }
                }
                t.Commit();

                return detailView;
            }
        }

        /// <summary>
        /// Setting the view on Options returns geometry as it appears in that view.
        /// </summary>
        private IList<Line> GetLines(Element element, View view)
        {
            var option = new Options();
            option.View = view;
            var geometryElement = element.get_Geometry(option);
            if (geometryElement is null)
                return new List<Line>();
            return GetLines(geometryElement);
        }

        private IList<Line> GetLines(GeometryElement geometryElement)
        {
            var lines = new List<Line>();
            foreach (var geometry in geometryElement)
            {
                // Only lines of positive length are kept; arcs and other curve types are ignored.
                if (geometry is Line line && line.ApproximateLength > 0)
                {
                    lines.Add(line);
                }

                // Instances are expanded into their transformed geometry and searched recursively,
                // so lines nested inside them are included.
                if (geometry is GeometryInstance geometryInstance)
                {
                    var geometryInstanceElement = geometryInstance.GetInstanceGeometry();
                    if (geometryInstanceElement != null)
                    {
                        lines.AddRange(GetLines(geometryInstanceElement));
                    }
                }
            }
            return lines;
        }

        private DetailCurveArray CreateDetailCurveArray(Document document, View view, XYZ pointA, XYZ pointB)
        {
            var curveArray = new CurveArray();
            curveArray.Append(Line.CreateBound(pointA, pointB));
            return document.Create.NewDetailCurveArray(view, curveArray);
        }

        private ViewDrafting CreateDrafting(Document document,
           ViewDiscipline viewDiscipline = ViewDiscipline.Electrical,
           ViewDetailLevel viewDetailLevel = ViewDetailLevel.Coarse
            )
        {
            var viewFamilyTypes = new FilteredElementCollector(document);
            viewFamilyTypes.OfClass(typeof(ViewFamilyType));

            // Uses the first drafting view family type found; First throws
            // InvalidOperationException if the document has none.
            var viewFamilyType = viewFamilyTypes.Cast<ViewFamilyType>().First(v => v.ViewFamily == ViewFamily.Drafting);

            ViewDrafting viewDrafting = ViewDrafting.Create(document, (viewFamilyType).Id);

            // Clearing the template lets the discipline, scale and detail level set below take
            // effect.
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.Discipline = viewDiscipline;
            viewDrafting.Scale = 50;
            viewDrafting.DetailLevel = viewDetailLevel;

            var box = new BoundingBoxXYZ();
            box.Max = new XYZ(100, 100, 50);
            box.Min = new XYZ(-100, -100, -50);
            viewDrafting.CropBox = box;

            return viewDrafting;
        }
    }
}

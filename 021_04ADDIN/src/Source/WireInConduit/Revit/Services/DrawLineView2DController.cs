/*
 * Copies the straight edges of the selected elements, as seen in the active view, into a new
 * drafting view and switches to it. Execute collects the selection. DrawElements opens one
 * transaction, creates the view with CreateViewDrafting, gathers lines with GetLines, flattens
 * each into the active view's plane and draws it with CreateLine.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    internal class DrawLineView2DController
    {
        public void Execute(UIApplication uiapp)
        {
            var document = uiapp.ActiveUIDocument.Document;
            var view = uiapp.ActiveUIDocument.ActiveView;
            var selectedIds = uiapp.ActiveUIDocument.Selection.GetElementIds();
            // With nothing selected no view is created and the active view is left unchanged.
            if (selectedIds.Count == 0)
            {
                return;
            }
            var selectedElements = selectedIds.Select(id => document.GetElement(id));

            var newView = DrawElements(document, view, selectedElements);
            // The new view is activated only after DrawElements has committed its transaction.
            uiapp.ActiveUIDocument.ActiveView = newView;
        }

        private View DrawElements(Document document, View view, IEnumerable<Element> elements)
        {
            // With its origin zeroed, the crop box transform keeps only the view's orientation.
            // Its inverse turns model points into view-aligned coordinates without shifting them,
            // so positions stay relative to the model origin.
            var transformInverse = view.CropBox.Transform;
            transformInverse.Origin = new XYZ(0, 0, 0);
            transformInverse = transformInverse.ScaleBasis(1);
            var tolerance = document.Application.ShortCurveTolerance;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("DrawElemnts");

                var view2D = CreateViewDrafting(document);

                foreach (var elem in elements)
                {
                    foreach (var line in GetLines(elem, view))
                    {
                        // Tessellate of a Line returns its two endpoints; after the inverse
                        // transform, removing Z flattens them onto the drafting plane.
                        var p1 = line.Tessellate()[0];
                        var p2 = line.Tessellate()[1];
                        p1 = transformInverse.Inverse.OfPoint(p1);
                        p2 = transformInverse.Inverse.OfPoint(p2);
                        p1 = p1 - p1.Z * XYZ.BasisZ;
                        p2 = p2 - p2.Z * XYZ.BasisZ;
                        // Edges seen end-on collapse to a point after flattening; this check skips
                        // them and anything shorter than Revit's minimum curve length.
                        if (p1.DistanceTo(p2) > tolerance)
                        {
                            CreateLine(document, view2D, p1, p2);
                        }
                    }
                }

                transaction.Commit();
                return view2D;
            }
        }
        private IList<Line> GetLines(Element element, View view)
        {
            Options geomOps = new Options();
            geomOps.View = view;
            // Setting View requests the geometry as displayed in that view; an element with no
            // geometry yields an empty list.
            GeometryElement geomElem = element.get_Geometry(geomOps);
            if (geomElem is null) return new List<Line>();
            return GetLines(geomElem);
        }
        /// <summary>
        /// Walks the geometry tree recursively, keeping lines of positive length and descending
        /// into nested instances in model coordinates via GetInstanceGeometry; arcs, solids and
        /// other objects are ignored.
        /// </summary>
        private IList<Line> GetLines(GeometryElement geometryElement)
        {
            List<Line> lineSet = new List<Line>();
            foreach (GeometryObject geomObj in geometryElement)
            {
                Line line = geomObj as Line;
                if (line != null && 0 < line.ApproximateLength)
                {
                    lineSet.Add(line);
                }
                GeometryInstance INST = geomObj as GeometryInstance;
                if (INST != null)
                {
                    GeometryElement ge = INST.GetInstanceGeometry();
                    if (ge != null)
                    {
                        lineSet.AddRange(GetLines(ge));
                    }
                }
            }
            return lineSet;
        }
        private DetailCurveArray CreateLine(Document document, View view, XYZ p1, XYZ p2)
        {
            CurveArray curveArray = new CurveArray();
            curveArray.Append(Line.CreateBound(p1, p2));
            return document.Create.NewDetailCurveArray(view, curveArray);
        }
        private View CreateViewDrafting(Document document, ViewDiscipline viewDiscipline = ViewDiscipline.Electrical, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Coarse)
        {
            var collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(ViewFamilyType));
            // Uses the first drafting view type found; First throws if the document has none.
            ViewFamilyType viewFamilyType = collector.Cast<ViewFamilyType>().First(vft => vft.ViewFamily == ViewFamily.Drafting);
            var viewDrafting = ViewDrafting.Create(document, viewFamilyType.Id);
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.Discipline = viewDiscipline;
            // Fixed settings: no template, scale 1:50, and a crop box of ±100 by ±100 by ±50 feet
            // about the origin.
            viewDrafting.Scale = 50;
            viewDrafting.DetailLevel = viewDetailLevel;

            var cropBox = new BoundingBoxXYZ();
            cropBox.Max = new XYZ(100, 100, 50);
            cropBox.Min = new XYZ(-100, -100, -50);
            viewDrafting.CropBox = cropBox;

            return viewDrafting;
        }
    }
}

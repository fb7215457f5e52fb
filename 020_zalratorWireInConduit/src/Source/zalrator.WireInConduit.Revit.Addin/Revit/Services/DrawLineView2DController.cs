/*
 * Copies the line work of the selected elements, as seen in the active view, into a new drafting
 * view and then makes that view active. Geometry is collected recursively from each element's
 * view-specific geometry and rotated into the active view's crop-box frame. It is then flattened
 * onto Z = 0 and drawn as detail lines inside one transaction. Nothing is created when the
 * selection is empty.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    internal class DrawLineView2DController
    {
        public void Execute(UIApplication uiapp)
        {
            Document document = uiapp.ActiveUIDocument.Document;
            View view = uiapp.ActiveUIDocument.ActiveView;

            var idCollection = uiapp.ActiveUIDocument.Selection.GetElementIds();
            if (idCollection.Count == 0) return;

            var elements = idCollection.Select(id => document.GetElement(id));
            var viewDrawLine = DrawElements(document, view, elements);
            // The active view is switched only after DrawElements has committed its transaction.
            uiapp.ActiveUIDocument.ActiveView = viewDrawLine;
        }

        private View DrawElements(Document document, View view, IEnumerable<Element> elements)
        {
            // Zeroing the origin leaves only the crop box's orientation. Its inverse then turns
            // model coordinates into view-aligned X/Y with depth along Z, without shifting points
            // by the crop box position.
            Transform transform = view.CropBox.Transform;
            transform.Origin = new XYZ(0, 0, 0);
            transform = transform.ScaleBasis(1);

            var shortCurveTolerance = document.Application.ShortCurveTolerance;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("DrawElemnts");
                var viewDrawLine = CreateViewDrafting(document);

                foreach (var element in elements)
                    foreach (var line in GetLines(element, view))
                    {
                        // Tessellating a straight line yields its two end points.
                        var p1 = line.Tessellate()[0];
                        var p2 = line.Tessellate()[1];
                        p1 = transform.Inverse.OfPoint(p1);
                        p2 = transform.Inverse.OfPoint(p2);
                        // Removing the Z component, which is the depth relative to the view, puts
                        // both points on the drafting view's plane.
                        p1 -= p1.Z * XYZ.BasisZ;
                        p2 -= p2.Z * XYZ.BasisZ;

                        // Segments no longer than the application's ShortCurveTolerance are
                        // skipped, since Revit will not create curves that short. Lines seen
                        // end-on can project down to almost zero length.
                        if (p1.DistanceTo(p2) > shortCurveTolerance)
                        {
                            CreateLine(document, viewDrawLine, p1, p2);
                        }
                    }
                transaction.Commit();
                return viewDrawLine;
            }
        }
        private IList<Line> GetLines(Element element, View view)
        {
            Autodesk.Revit.DB.Options options = new Autodesk.Revit.DB.Options();
            options.View = view;
            GeometryElement geoelement = element.get_Geometry(options);
            if (geoelement == null)
            {
                return new List<Line>();
            }
            return GetLines(geoelement);
        }

        /// <summary>
        /// Keeps lines of positive length and descends into geometry instances through their
        /// instance geometry. Arcs, solids and other geometry objects are ignored.
        /// </summary>
        private IList<Line> GetLines(GeometryElement geometryElement)
        {
            List<Line> lines = new List<Line>();
            foreach (GeometryObject go in geometryElement)
            {
                Line l = go as Line;
                if (l != null && l.ApproximateLength > 0)
                {
                    lines.Add(l);
                }
                else
                {
                    GeometryInstance gi = go as GeometryInstance;
                    if (gi != null)
                    {
                        var result = gi.GetInstanceGeometry();
                        if (result != null)
                        {
                            lines.AddRange(GetLines(result));
                        }
                    }
                }
            }
            return lines;
        }

        private DetailCurveArray CreateLine(Document document, View view, XYZ p1, XYZ p2)
        {
            CurveArray samplePoints = new CurveArray();
            samplePoints.Append(Line.CreateBound(p1, p2));
            return document.Create.NewDetailCurveArray(view, samplePoints);
        }


        private View CreateViewDrafting(Document document, ViewDiscipline viewDiscipline = ViewDiscipline.Electrical, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Coarse)
        {
            var viewTypeNames = new FilteredElementCollector(document);
            viewTypeNames.OfClass(typeof(ViewFamilyType));
            // First throws when the document has no drafting view family type, so at least one
            // must exist before anything is drawn.
            var viewTypeName = viewTypeNames.Cast<ViewFamilyType>().First(vft => vft.ViewFamily == ViewFamily.Drafting);

            ViewDrafting viewDrafting = ViewDrafting.Create(document, viewTypeName.Id);
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.Discipline = viewDiscipline;
            viewDrafting.Scale = 50;
            viewDrafting.DetailLevel = viewDetailLevel;
            viewDrafting.CropBox = new BoundingBoxXYZ()
            {
                Max = new XYZ(100, 100, 50),
                Min = new XYZ(-100, -100, -50)
            };
            return viewDrafting;
        }
    }
}

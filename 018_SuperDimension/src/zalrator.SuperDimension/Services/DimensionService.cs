/*
 * Builds Revit linear dimensions from several kinds of input: a line's two endpoints, two planar
 * faces, two lines, an element's side surfaces, or any set of references. Each method fills a
 * ReferenceArray and passes it to document.Create.NewDimension together with a placement line. The
 * element-based methods get their references from ReferenceService. Some reference-set methods
 * return null before touching the document when given fewer than two references or a zero
 * direction. Two of them also blank out zero-length segments and delete a dimension whose total is
 * zero. Every creation call changes the document, so the caller must already have a transaction
 * open.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// Has no fields and an empty constructor, so any instance behaves the same as any other.
    /// </summary>
    public class DimensionService
    {
        public DimensionService()
        {

        }
        /// <summary>
        /// Measures a single line's length: both references are that line's own endpoints, and the
        /// line itself serves as the dimension line.
        /// </summary>
        public Dimension CreateNewDimensionLinear(Document document, View view, Line line)
        {
            var references = new ReferenceArray();
            references.Append(line.GetEndPointReference(0));
            references.Append(line.GetEndPointReference(1));
            // These console writes print the line reference and the stable representation of each
            // endpoint; they do not affect the dimension that is created.
            Console.WriteLine($"R {line.Reference} {line.GetHashCode()}");
            Console.WriteLine($"0 {line.GetEndPointReference(0).ElementReferenceType} {line.GetEndPointReference(0).ElementId} {line.GetEndPointReference(0).ConvertToStableRepresentation(document)}");
            Console.WriteLine($"1 {line.GetEndPointReference(1).ElementReferenceType} {line.GetEndPointReference(1).ElementId} {line.GetEndPointReference(1).ConvertToStableRepresentation(document)}");
            var type = Where(document, DimensionStyleType.Linear);
            return document.Create.NewDimension(view, line, references);
        }
        /// <summary>
        /// The dimension line runs from one face origin to the other. Line.CreateBound rejects two
        /// coincident origins, so those faces cannot be dimensioned here.
        /// </summary>
        public Dimension CreateNewDimension(Document document, View view, PlanarFace p1, PlanarFace p2)
        {
            var references = new ReferenceArray();
            references.Append(p1.Reference);
            references.Append(p2.Reference);
            Line line = Line.CreateBound(p1.Origin, p2.Origin);

            var type = Where(document, DimensionStyleType.Linear);
            return document.Create.NewDimension(view, line, references);
        }
        /// <summary>
        /// Only Line curves work here, because any other kind of Curve becomes null through the as
        /// cast.
        /// </summary>
        public Dimension CreateNewDimensionCurves(Document document, View view, Curve curve1, Curve curve2)
        {
            return CreateNewDimensionLines(document, view, curve1 as Line, curve2 as Line);
        }
        public Dimension CreateNewDimensionLines(Document document, View view, Line line1, Line line2)
        {
            Console.WriteLine(line1.Reference.ConvertToStableRepresentation(document));
            Console.WriteLine(line2.Reference.ConvertToStableRepresentation(document));
            var references = new ReferenceArray();
            references.Append(line1.Reference);
            references.Append(line2.Reference);
            Line line = Line.CreateBound(line1.GetEndPoint(0), line2.GetEndPoint(0));

            var type = Where(document, DimensionStyleType.Linear);
            return document.Create.NewDimension(view, line, references, type);
        }
        /// <summary>
        /// Dimensions between the surfaces that ReferenceService.GetSurface returns for indices 1
        /// and 2, along a line from the start of the element's location curve to its end. Elements
        /// whose Location is not a LocationCurve get null, and the document is left untouched.
        /// </summary>
        public Dimension CreateNewDimensionElement(Document document, View view, Element element)
        {
            var references = new ReferenceArray();

            ReferenceService referenceService = new ReferenceService();

            if (element.Location is LocationCurve locationCurve)
            {
                var reference1 = referenceService.GetSurface(element, 1);
                var reference2 = referenceService.GetSurface(element, 2);

                var curve = locationCurve.Curve;
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);
                Line line = Line.CreateBound(p1, p2);


                references.Append(reference1);
                references.Append(reference2);

                return document.Create.NewDimension(view, line, references);
            }

            return null;
        }

        /// <summary>
        /// Dimensions any number of references on an unbound line through origin. These checks
        /// return null before anything is created, because NewDimension needs at least two
        /// references and a line needs a nonzero direction.
        /// </summary>
        public Dimension CreateNewDimensionReferences(Document document, View view, XYZ origin, XYZ direction, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references)
            {
                referenceArray.Append(reference);
            }

            if (referenceArray.Size < 2) return null;
            if (direction.IsZeroLength()) return null;

            var line = Line.CreateUnbound(origin, direction);

            return document.Create.NewDimension(view, line, referenceArray);
        }

        /// <summary>
        /// Follows the same steps and guards as the origin/direction overload of
        /// CreateNewDimensionReferences.
        /// </summary>
        public Dimension CreateNewDimensionReferencesNew2(Document document, View view, XYZ origin, XYZ direction, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references)
            {
                referenceArray.Append(reference);
            }

            if (referenceArray.Size < 2) return null;
            if (direction.IsZeroLength()) return null;

            var line = Line.CreateUnbound(origin, direction);

            return document.Create.NewDimension(view, line, referenceArray);
        }

        /// <summary>
        /// Adjusts the line direction to suit the view, then drops zero-length results.
        /// </summary>
        public Dimension CreateNewDimensionReferencesOld(Document document, View view, XYZ origin, XYZ direction, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references)
            {
                referenceArray.Append(reference);
            }

            if (referenceArray.Size < 2) return null;
            if (direction.IsZeroLength()) return null;

            // In a 3D view, a zero cross product means the direction is parallel to the sketch
            // plane's normal. For example, a plane normal of (0,0,1) with direction (0,0,1)
            // triggers this branch. A new plane with normal Y through origin is then swapped in,
            // and the saved plane is restored after creation.
            SketchPlane sketchPlaneBkp = null;
            if (view is View3D && direction.CrossProduct(view.SketchPlane.GetPlane().Normal).IsZeroLength())
            {
                sketchPlaneBkp = view.SketchPlane;
                var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisY, origin);
                var sketchPlane = SketchPlane.Create(document, plane);
                view.SketchPlane = sketchPlane;
            }

            // Outside 3D views the direction is turned to be perpendicular to the view direction.
            // For example, direction (1,0,0) in a view looking along (0,0,1) becomes (0,-1,0).
            if (!(view is View3D))
            {
                direction = direction.CrossProduct(view.ViewDirection);
            }

            var line = Line.CreateUnbound(origin, direction);

            var dimension = document.Create.NewDimension(view, line, referenceArray);

            // The two moves cancel each other, so the dimension ends where it was created.
            ElementTransformUtils.MoveElement(document, dimension.Id, view.ViewDirection);
            ElementTransformUtils.MoveElement(document, dimension.Id, -view.ViewDirection);

            if (sketchPlaneBkp != null)
            {
                view.SketchPlane = sketchPlaneBkp;
            }

            // Segments whose value is below 1e-9 in absolute terms get the text "\r" as an
            // override in place of their number.
            if (dimension.NumberOfSegments > 0)
            {
                foreach (DimensionSegment segment in dimension.Segments)
                {
                    if (segment.Value.HasValue)
                    {
                        var value = segment.Value ?? double.NaN;
                        if (Math.Abs(value) < 1e-9)
                        {
                            segment.ValueOverride = "\r";
                        }
                    }
                }
            }

            // A dimension whose own value is zero is deleted, so callers can get null even after
            // passing the guards above.
            if (dimension.Value.HasValue)
            {
                var value = dimension.Value ?? double.NaN;
                if (Math.Abs(value) < 1e-9)
                {
                    document.Delete(dimension.Id);
                    dimension = null;
                }
            }

            return dimension;
        }
        /// <summary>
        /// Takes its placement from the world origin and the view's right direction. It does not
        /// check the reference count, so fewer than two references go straight to NewDimension.
        /// </summary>
        public Dimension CreateNewDimensionReferences(Document document, View view, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references)
            {
                referenceArray.Append(reference);
            }

            var origin = XYZ.Zero;
            var direction = view.RightDirection;

            var line = Line.CreateUnbound(origin, direction);

            var dimension = document.Create.NewDimension(view, line, referenceArray);
            // This single move, 1 unit along world Z, is not undone, so the dimension stays offset
            // from the origin line.
            ElementTransformUtils.MoveElement(document, dimension.Id, new XYZ(0, 0, 1));

            // Uses the same zero-value cleanup as CreateNewDimensionReferencesOld: zero segments
            // get blank text and a zero total deletes the dimension.
            if (dimension.NumberOfSegments > 0)
            {
                foreach (DimensionSegment segment in dimension.Segments)
                {
                    if (segment.Value.HasValue)
                    {
                        var value = segment.Value ?? double.NaN;
                        if (Math.Abs(value) < 1e-9)
                        {
                            segment.ValueOverride = "\r";
                        }
                    }
                }
            }

            if (dimension.Value.HasValue)
            {
                var value = dimension.Value ?? double.NaN;
                if (Math.Abs(value) < 1e-9)
                {
                    document.Delete(dimension.Id);
                    dimension = null;
                }
            }
            return dimension;
        }

        /// <summary>
        /// Collects six references and prints each one's stable representation. These are two point
        /// references, two surface references, and the two endpoint references of the first Line in
        /// the element's geometry. Only the two surface references make up the dimension, laid
        /// along the location curve.
        /// </summary>
        public Dimension CreateNewDimensionElementOld(Document document, View view, Element element)
        {
            var references = new ReferenceArray();

            ReferenceService referenceService = new ReferenceService();

            var reference1 = referenceService.GetPoint(element, 0, 0);
            var reference2 = referenceService.GetPoint(element, 0, 1);
            var reference3 = referenceService.GetSurface(element, 1);
            var reference4 = referenceService.GetSurface(element, 2);

            if (element.Location is LocationCurve locationCurve)
            {
                var curve = locationCurve.Curve;
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);
                Line line = Line.CreateBound(p1, p2);

                var geometry = new GeometryService().GetInstanceGeometry<Line>(element, view);
                // First throws when GetInstanceGeometry returns no Line, so elements without line
                // geometry fail here rather than returning null.
                var curveGeometry = geometry.First();
                var g_p1 = curveGeometry.GetEndPoint(0);
                var g_p2 = curveGeometry.GetEndPoint(1);
                var g_reference1 = curveGeometry.GetEndPointReference(0);
                var g_reference2 = curveGeometry.GetEndPointReference(1);


                references.Append(reference3);
                references.Append(reference4);

                List<Reference> refs = new List<Reference>();
                refs.Add(reference1);
                refs.Add(reference2);
                refs.Add(g_reference1);
                refs.Add(g_reference2);
                refs.Add(reference3);
                refs.Add(reference4);
                foreach (var r in refs)
                {
                    Console.WriteLine($"{r} {r.ConvertToStableRepresentation(document)}");
                }



                var type = Where(document, DimensionStyleType.Linear);
                return document.Create.NewDimension(view, line, references);
            }

            return null;
        }

        /// <summary>
        /// Lazily lists every DimensionType element type in the document; nothing is read until the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<DimensionType> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(DimensionType))
                .Cast<DimensionType>();
        }
        /// <summary>
        /// Returns the first type, in collector order, whose StyleType matches, or null when none
        /// does.
        /// </summary>
        public DimensionType Where(Document document, DimensionStyleType dimensionStyleType)
        {
            return Select(document)
                .FirstOrDefault(d => d.StyleType == dimensionStyleType);
        }
    }
}

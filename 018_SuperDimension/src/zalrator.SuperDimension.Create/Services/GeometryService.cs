/*
 * Collects dimensionable geometry from Revit elements and sorts it into direction groups. Geometry
 * is read through GetGeometryElement with references computed, then wrapped as GeometryLine,
 * GeometryFace or GeometryReference objects. These wrappers compute their direction and origin on
 * demand from the geometry, any stored instance transform and the view. GetGeometryReferences
 * builds reference wrappers, drops those that fail a trial dimension made in a rolled-back
 * transaction, and removes near-duplicates. The grouping methods then bucket wrappers by parallel
 * direction, keyed by the direction of each group's first member.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    public class GeometryService
    {
        #region GeometryDirection

        /// <summary>
        /// Merges all inputs, then builds groups greedily. The first remaining item seeds a group
        /// keyed by its Direction, and every remaining item parallel to it leaves the pool. That
        /// item joins the group only if no member is Similar to it, so parallel duplicates are
        /// dropped instead of seeding new groups. Sorting by descending ElementReferenceType first
        /// decides which of two similar items is kept. Empty input gives an empty dictionary.
        /// </summary>
        public IDictionary<XYZ, List<T>> GroupGeometryReferences<T>(params IEnumerable<T>[] geometryLines)
            where T : GeometryDirection
        {
            var temp = new List<T>();
            foreach (var geometryLinesTemp in geometryLines)
            {
                temp.AddRange(geometryLinesTemp);
            }

            temp = new List<T>(temp.OrderByDescending(e => e.Reference.ElementReferenceType));

            var result = new Dictionary<XYZ, List<T>>();
            while (temp.Any())
            {
                var group = new List<T>();
                var first = temp.FirstOrDefault();

                group.Add(first);
                temp.Remove(first);
                result.Add(first.Direction, group);
                // Iterating a snapshot lets items be removed from temp inside the loop.
                foreach (var geometryLine in temp.ToArray())
                {
                    if (first.Parallel(geometryLine))
                    {
                        temp.Remove(geometryLine);
                        if (!group.Any(e => e.Similar(geometryLine)))
                        {
                            group.Add(geometryLine);
                        }
                    }
                }
            }
            return result;
        }

        #endregion GeometryDirection

        #region GeometryBase

        /// <summary>
        /// Same greedy parallel grouping as GroupGeometryReferences, but input order is kept and
        /// every parallel item is added with no similarity check, so overlapping geometry stays in
        /// the group.
        /// </summary>
        public IDictionary<XYZ, List<GeometryBase>> GroupGeometryBase(params IEnumerable<GeometryBase>[] geometryLines)
        {
            var temp = new List<GeometryBase>();
            foreach (var geometryLinesTemp in geometryLines)
            {
                temp.AddRange(geometryLinesTemp);
            }

            var result = new Dictionary<XYZ, List<GeometryBase>>();
            while (temp.Any())
            {
                var group = new List<GeometryBase>();
                var first = temp.FirstOrDefault();

                group.Add(first);
                temp.Remove(first);
                result.Add(first.Direction, group);
                foreach (var geometryLine in temp.ToArray())
                {
                    if (first.Parallel(geometryLine))
                    {
                        group.Add(geometryLine);
                        temp.Remove(geometryLine);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads geometry without non-visible objects. With onlySymbol false, only faces of
        /// top-level solids are returned and instances are skipped. With onlySymbol true, only
        /// faces from each instance's symbol geometry are returned, tagged with that instance's
        /// transform so their directions come out in model space. Faces without a reference cannot
        /// be dimensioned and are skipped.
        /// </summary>
        public IList<GeometryFace> GetGeometryFaces(Element element, View? view = null, bool onlySymbol = false)
        {
            var geometryFaces = new List<GeometryFace>();
            var geometryElement = GetGeometryElement(element, view, false);
            if (geometryElement is null) return geometryFaces;
            foreach (var geometryObject in geometryElement)
            {
                if (!onlySymbol)
                {
                    if (geometryObject is Solid solid)
                    {
                        var faces = solid.Faces;
                        foreach (Face item in faces)
                        {
                            if (item.Reference != null)
                                geometryFaces.Add(new GeometryFace(element, item));
                        }
                    }
                }

                if (geometryObject is GeometryInstance geometryInstance)
                {
                    if (onlySymbol)
                    {
                        var symbolGeometry = geometryInstance.GetSymbolGeometry();
                        foreach (var symbolGeometryObject in symbolGeometry)
                        {
                            if (symbolGeometryObject is Solid solid)
                            {
                                var faces = solid.Faces;
                                foreach (Face item in faces)
                                {
                                    if (item.Reference != null)
                                        geometryFaces.Add(new GeometryFace(element, item).Transformed(geometryInstance.Transform));
                                }
                            }
                        }
                    }
                }
            }
            return geometryFaces;
        }

        /// <summary>
        /// Works like GetGeometryFaces but collects lines, and non-visible objects are included
        /// because GetGeometryElement's default is used.
        /// </summary>
        public IList<GeometryLine> GetGeometryLines(Element element, View? view = null, bool onlySymbol = false)
        {
            var geometryLines = new List<GeometryLine>();
            var geometryElement = GetGeometryElement(element, view);
            if (geometryElement is null) return geometryLines;
            foreach (var geometryObject in geometryElement)
            {
                if (!onlySymbol)
                {
                    if (geometryObject is Line line)
                    {
                        if (line.Reference == null) continue;
                        geometryLines.Add(new GeometryLine(element, line));
                    }
                }

                if (geometryObject is GeometryInstance geometryInstance)
                {
                    if (onlySymbol)
                    {
                        var symbolGeometry = geometryInstance.GetSymbolGeometry();
                        foreach (var symbolGeometryObject in symbolGeometry)
                        {
                            if (symbolGeometryObject is Line line)
                            {
                                if (line.Reference == null) continue;
                                geometryLines.Add(new GeometryLine(element, line).Transformed(geometryInstance.Transform));
                            }
                        }
                    }
                }
            }
            return geometryLines;
        }

        /// <summary>
        /// ComputeReferences is set so returned faces, edges and lines carry references a dimension
        /// can use, and a supplied view yields the geometry as shown in that view. The result is
        /// null when the element has no geometry under these options.
        /// </summary>
        public GeometryElement GetGeometryElement(Element element, View? view = null, bool includeNonVisibleObjects = true)
        {
            var options = new Options();
            if (view != null)
            {
                options.View = view;
            }
            options.ComputeReferences = true;
            options.IncludeNonVisibleObjects = includeNonVisibleObjects;
            return element.get_Geometry(options);
        }

        /// <summary>
        /// Returns top-level objects of type T plus, from each instance, the geometry that
        /// GetInstanceGeometry has already placed in model coordinates; an element with no geometry
        /// gives an empty list.
        /// </summary>
        public IEnumerable<T> GetGeometry<T>(Element element, View? view = null) where T : GeometryObject
        {
            var geometries = new List<T>();
            var geometryElement = GetGeometryElement(element, view);
            if (geometryElement is null) return geometries;
            foreach (var geometryObject in geometryElement)
            {
                if (geometryObject is T geometry)
                    geometries.Add(geometry);
                if (geometryObject is GeometryInstance geometryInstance)
                    geometries.AddRange(geometryInstance.GetInstanceGeometry().OfType<T>());
            }
            return geometries;
        }

        /// <summary>
        /// Like GetGeometry, but ignores top-level objects and returns only objects found inside
        /// instances.
        /// </summary>
        public IEnumerable<T> GetInstanceGeometry<T>(Element element, View? view = null) where T : GeometryObject
        {
            var geometryElement = GetGeometryElement(element, view);
            if (geometryElement is null) return new List<T>();
            return geometryElement.OfType<GeometryInstance>()
                .SelectMany(e => e.GetInstanceGeometry().OfType<T>())
                .ToList();
        }

        #endregion GeometryBase

        #region GeometryReference

        /// <summary>
        /// Builds an element's candidate references, then applies the caller's filter, the per-view
        /// check and FilterSimilar in that order, so the costly trial dimension only runs on
        /// references that passed the filter.
        /// </summary>
        public IEnumerable<GeometryReference> GetGeometryReferences(Element element, View? view = null, Func<GeometryReference, bool>? filter = null)
        {
            var geometryReferences = new List<GeometryReference>();
            // This first read does not compute references and only decides whether the element has
            // geometry; when it has none and is a level, a single wrapper on the level's plane
            // reference is returned.
            var geometryElement = view != null ? element.get_Geometry(new Options() { View = view }) : element.get_Geometry(new Options());
            if (geometryElement is null)
            {
                var isLevel = element.Category.Id == new ElementId(BuiltInCategory.OST_Levels);
                if (isLevel)
                {
                    var geometryReferenceLevel = new GeometryReference(element, view);
                    if (geometryReferenceLevel.HasReference)
                        geometryReferences.Add(geometryReferenceLevel);
                }
                return geometryReferences;
            }

            // Geometry is read again with references computed, because the wrappers need them.
            var geometryObjects = GetGeometryElement(element, view);
            foreach (var geometryObject in geometryObjects)
            {
                if (geometryObject is GeometryInstance geometryInstance)
                {
                    // For a family instance, each symbol object and each edge of a symbol solid is
                    // wrapped and tagged with the instance transform, since symbol geometry is in
                    // family coordinates; instances in other elements add nothing.
                    var isFamilyInstance = element is FamilyInstance;
                    if (isFamilyInstance)
                    {
                        var symbolGeometry = geometryInstance.GetSymbolGeometry();
                        foreach (var symbolGeometryObject in symbolGeometry)
                        {
                            var geometryReference = new GeometryReference(element, symbolGeometryObject, view);
                            geometryReference.Transformed(geometryInstance.Transform);
                            if (geometryReference.HasReference)
                                geometryReferences.Add(geometryReference);

                            if (symbolGeometryObject is Solid solid)
                            {
                                var edges = solid.Edges;
                                foreach (Edge edge in edges)
                                {
                                    var geometryReferenceEdge = new GeometryReference(element, edge, view);
                                    geometryReferenceEdge.Transformed(geometryInstance.Transform);
                                    if (geometryReferenceEdge.HasReference)
                                        geometryReferences.Add(geometryReferenceEdge);
                                }
                            }
                        }
                    }
                    //Continue in all GeometryInstance
                    continue;
                }

                // Objects that are neither edges nor lines fall back to a reference to the whole
                // element, so these wrappers also have a reference; solid edges are then added
                // individually.
                var geometryReferenceGeometry = new GeometryReference(element, geometryObject, view);
                if (geometryReferenceGeometry.HasReference)
                    geometryReferences.Add(geometryReferenceGeometry);

                if (geometryObject is Solid solidGeometryObject)
                {
                    var edges = solidGeometryObject.Edges;
                    foreach (Edge edge in edges)
                    {
                        var geometryReferenceEdge = new GeometryReference(element, edge, view);
                        if (geometryReferenceEdge.HasReference)
                            geometryReferences.Add(geometryReferenceEdge);
                    }
                }
            }

            if (filter is not null)
            {
                geometryReferences = geometryReferences.Where(filter).ToList();
            }

            if (view != null)
            {
                geometryReferences = geometryReferences.Where(e => IsValidReferenceOnView(element.Document, view, e)).ToList();
            }

            geometryReferences = FilterSimilar(geometryReferences).ToList();

            return geometryReferences;
        }

        /// <summary>
        /// Sorts by descending ElementReferenceType, then keeps a reference only if no kept one is
        /// Similar to it. Among similar references, the higher reference type value survives, and
        /// within equal types the earlier one does.
        /// </summary>
        public IEnumerable<GeometryReference> FilterSimilar(IEnumerable<GeometryReference> geometryReferences)
        {
            var geometryTemp = new List<GeometryReference>(geometryReferences)
                .OrderByDescending(e => e.Reference.ElementReferenceType)
                .ToList();

            var geometryResult = new List<GeometryReference>();

            while (geometryTemp.Any())
            {
                var firstTemp = geometryTemp.FirstOrDefault();
                geometryTemp.Remove(firstTemp);
                var hasSimilar = geometryResult.Any(e => e.Similar(firstTemp));
                if (hasSimilar)
                    continue;
                geometryResult.Add(firstTemp);
            }
            return geometryResult;
        }

        #endregion GeometryReference

        #region Util

        /// <summary>
        /// Returns the centre of the points' axis-aligned bounding box, not their mean. Example:
        /// (0,0,0), (2,0,0) and (10,4,0) give min (0,0,0) and max (10,4,0), so the result is
        /// (5,2,0), while the mean would be (4,1.33,0). The sequence is enumerated more than once
        /// and must not be empty, since First throws.
        /// </summary>
        public XYZ ComputeCentroid(IEnumerable<XYZ> points)
        {
            // Encontrar os limites mínimos e máximos dos pontos no espaço tridimensional.
            var bounds = new Outline(points.First(), points.First());
            foreach (var point in points)
            {
                bounds.AddPoint(point);
            }
            return (bounds.MinimumPoint + bounds.MaximumPoint) / 2;
        }

        /// <summary>
        /// Any exception raised while building the trial dimension is treated as an invalid
        /// reference.
        /// </summary>
        public bool IsValidReferenceOnView(Document document, View view, GeometryReference geometry)
        {
            try
            {
                return IsValidReferenceOnView(document, view, geometry.Reference, geometry.Origin, geometry.ReferenceDirection);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tests a reference by dimensioning, in the given view, from a temporary model line at
        /// origin pointing along direction to the reference; a negative value marks it invalid. All
        /// changes happen inside a sub-transaction that is rolled back, so the document is left
        /// unchanged.
        /// </summary>
        private bool IsValidReferenceOnView(Document document, View view, Reference reference, XYZ origin, XYZ direction)
        {

            var result = true;

            // A zero direction cannot define the dimension line, so it fails at once;
            // GeometryReference yields zero for objects that are neither curves nor levels.
            if (direction.IsZeroLength())
                return false;

            using (Transaction transaction = new Transaction(document))
            {
                // Start can throw, for example when a transaction is already open. Ignoring that
                // lets the sub-transaction run inside the caller's open transaction.
                try
                {
                    transaction.Start("TransactionTemp");
                }
                catch { }

                using (SubTransaction subtransaction = new SubTransaction(document))
                {
                    subtransaction.Start();

                    var modelCurve = new CurveService().NewModelLine(document, origin, direction, 1);

                    var referenceArray = new ReferenceArray();
                    referenceArray.Append(new Reference(modelCurve));
                    referenceArray.Append(reference);

                    // The dimension line is unbound through the world origin along direction, so
                    // the measurement is taken along direction.
                    var dimension = document.Create.NewDimension(view, Line.CreateUnbound(XYZ.Zero, direction), referenceArray);
                    if (dimension?.Value < 0) result = false;

                    document.Delete(dimension.Id);
                    document.Delete(modelCurve.Id);

                    subtransaction.RollBack();
                }

                // The outer rollback is guarded because this method may not own the open
                // transaction.
                try
                {
                    transaction.RollBack();
                }
                catch { }
            }

            return result;
        }

        #endregion Util

        /// <summary>
        /// Base wrapper whose Direction, Reference and Origin are recomputed on every access
        /// through the overridable getters, so results follow the document's current active view.
        /// </summary>
        public abstract class GeometryBase
        {
            public GeometryBase(Element element)
            {
                Element = element;
            }

            public Element Element { get; private set; }

            public XYZ Direction { get => GetDirection(); }

            public Reference Reference { get => GetReference(); }

            public XYZ Origin { get => GetOrigin(); }

            /// <summary>
            /// The default origin is the centre of the element's bounding box in the active view.
            /// </summary>
            public virtual XYZ GetOrigin()
            {
                return (Element.get_BoundingBox(Element.Document.ActiveView).Max + Element.get_BoundingBox(Element.Document.ActiveView).Min) / 2;
            }

            /// <summary>
            /// Two zero directions count as parallel, while a zero and a non-zero direction never
            /// do. Otherwise the cross product must be zero-length, so opposite directions also
            /// count as parallel.
            /// </summary>
            public bool Parallel(GeometryBase geometryBase)
            {
                if (Direction.IsZeroLength() || geometryBase.Direction.IsZeroLength())
                {
                    return Direction.IsZeroLength() && geometryBase.Direction.IsZeroLength();
                }
                return (Direction.CrossProduct(geometryBase.Direction)).IsZeroLength();
            }

            public abstract XYZ GetDirection();

            public abstract Reference GetReference();

            public override string ToString()
            {
                return Reference.ConvertToStableRepresentation(Element.Document) ?? "";
            }
        }

        public class GeometryLine : GeometryBase
        {
            public Line Line { get; }

            public GeometryLine(Element element, Line line) : base(element)
            {
                Line = line;
                direction = line.Direction;
            }

            public override Reference GetReference()
            {
                return Line.Reference;
            }

            /// <summary>
            /// Mutates and returns this instance. Only the stored direction becomes that of the
            /// transformed line; Line and its Reference are left as they were, and Origin still
            /// comes from the element's bounding box.
            /// </summary>
            public GeometryLine Transformed(Transform transform)
            {
                direction = (Line.CreateTransformed(transform) as Line).Direction;
                return this;
            }

            public XYZ direction { get; private set; }

            public override XYZ GetDirection()
            {
                return direction;
            }
        }

        public class GeometryFace : GeometryBase
        {
            public GeometryFace(Element element, Face face) : base(element)
            {
                Face = face;
            }

            public Face Face { get; }

            public GeometryFace Transformed(Transform transform)
            {
                Transform = transform;
                return this;
            }

            private Transform Transform { get; set; }

            private XYZ direction { get; set; }

            /// <summary>
            /// For a planar face in a non-3D active view, the direction is the face normal crossed
            /// with the view direction, a vector lying in both the face and the view plane.
            /// Example: normal (1,0,0) in a plan with view direction (0,0,1) gives (0,-1,0). In a
            /// 3D view it is the normal itself. Non-planar faces, or no active view, give zero.
            /// </summary>
            public override XYZ GetDirection()
            {
                XYZ result = XYZ.Zero;
                var view = Element.Document.ActiveView;
                if (view != null)
                {
                    if (Face is PlanarFace planarFace)
                    {
                        result = planarFace.FaceNormal.CrossProduct(Element.Document.ActiveView.ViewDirection);
                        if (view is View3D)
                        {
                            result = planarFace.FaceNormal;
                        }
                    }
                }
                if (Transform is not null)
                {
                    // OfVector ignores the translation part, so only rotation and scaling reach
                    // the direction.
                    result = Transform?.OfVector(result);
                }
                return result;
            }

            public override Reference GetReference()
            {
                return Face.Reference;
            }
        }

        /// <summary>
        /// Dimension-candidate wrapper whose properties are recomputed from the geometry object,
        /// the optional instance transform and the view, so the same wrapper can give different
        /// results in different views.
        /// </summary>
        public class GeometryReference : GeometryDirection
        {
            public GeometryReference(Element element)
            {
                Element = element;
            }

            public GeometryReference(Element element, View? view)
            {
                Element = element;
                View = view;
            }

            public GeometryReference(Element element, GeometryObject geometryObject, View? view)
            {
                Element = element;
                GeometryObject = geometryObject;
                View = view;
            }

            public View View { get; }

            public Element Element { get; }
            public GeometryObject GeometryObject { get; }

            public override Reference Reference
            {
                get => GetReference();
            }

            public bool HasReference
            {
                get => Reference is not null;
            }

            /// <summary>
            /// Edges and lines give their own reference and a level gives its plane reference.
            /// Anything else gets a new reference to the whole element, so HasReference is false
            /// only when an edge, line or level yields null.
            /// </summary>
            private Reference GetReference()
            {
                var geometry = GeometryObject;
                if (geometry is Edge edge)
                    return edge.Reference;
                if (geometry is Line line)
                    return line.Reference;

                var level = Element as Level;
                if (level is not null)
                    return level.GetPlaneReference();

                return new Reference(Element);
            }

            public Curve? GetCurve()
            {
                var geometry = GeometryObject;
                if (geometry is Edge edge)
                    return edge.AsCurve();
                if (geometry is Line line)
                    return line;
                return null;
            }

            private Transform? Transform { get; set; } = null;

            public GeometryReference Transformed(Transform transform)
            {
                Transform = transform;
                return this;
            }

            /// <summary>
            /// Uses the view given at construction; otherwise it uses the active view of the active
            /// UI document, which can be null.
            /// </summary>
            private View GetView()
            {
                if (View is not null)
                    return View;

                var value = new RibbonItemEventArgs();

                return value.Application.ActiveUIDocument?.ActiveView;
            }

            private XYZ GetViewUpDirection()
            {
                View view = GetView();
                if (view is null)
                    return XYZ.BasisY;
                return view.UpDirection;
            }

            /// <summary>
            /// For a 3D view, the sketch plane normal is preferred over the view direction; with no
            /// view, Z is assumed.
            /// </summary>
            private XYZ GetViewNormal()
            {
                View view = GetView();
                if (view is null)
                    return XYZ.BasisZ;
                if (view is View3D v3d)
                    return v3d.SketchPlane?.GetPlane().Normal ?? v3d.ViewDirection;
                return view.ViewDirection;
            }

            public override XYZ Direction => GetDirection();

            public override XYZ ReferenceDirection => GetReferenceDirection();

            public override XYZ Origin => GetOrigin();

            /// <summary>
            /// For a curve, the unit tangent from end 0 to end 1 is transformed into model space
            /// and crossed with the view normal, giving the in-view direction perpendicular to the
            /// curve. Example: a line from (0,0,0) to (3,0,0) in a plan with normal (0,0,1) gives
            /// tangent (1,0,0) and direction (0,-1,0). A level uses the view's up direction, or in
            /// a 3D view Z crossed with the view normal. Anything else stays zero.
            /// </summary>
            private XYZ GetDirection()
            {
                XYZ result = XYZ.Zero;
                var curve = GetCurve();
                if (curve is not null)
                {
                    var endPoint = curve.GetEndPoint(0);
                    result = curve.GetEndPoint(1).Subtract(endPoint).Normalize();
                    if (Transform is not null)
                    {
                        result = Transform?.OfVector(result);
                    }

                    var normalView = GetViewNormal();
                    result = result.CrossProduct(normalView);
                }
                if (Element is Level)
                {
                    var view = GetView();
                    result = GetViewUpDirection();
                    if (view is View3D view3D)
                    {
                        result = XYZ.BasisZ;
                        var normalView = view3D.SketchPlane?.GetPlane().Normal ?? view3D.ViewDirection;
                        result = result.CrossProduct(normalView);
                    }
                }
                return result;
            }

            /// <summary>
            /// Rotates Direction a quarter turn about the view normal, giving back a vector along
            /// the curve. Continuing the example, (0,-1,0) about (0,0,1) becomes (1,0,0). Transform
            /// here names Revit's type, not the private property.
            /// </summary>
            private XYZ GetReferenceDirection()
            {
                XYZ result = GetDirection();
                var normalView = GetViewNormal();
                result = Transform.CreateRotation(normalView, Math.PI / 2).OfVector(result);
                return result;
            }

            /// <summary>
            /// A curve uses its midpoint, moved by the full transform including translation. A
            /// level uses the centre of its bounding box in the view, with Z set to its elevation.
            /// Anything else yields the world origin.
            /// </summary>
            private XYZ GetOrigin()
            {
                var curve = GetCurve();
                if (curve is not null)
                {
                    var result = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2;
                    if (Transform is not null)
                    {
                        result = Transform?.OfPoint(result);
                    }
                    return result;
                }
                var level = Element as Level;
                if (level is not null)
                {
                    var boundingBox = level.get_BoundingBox(GetView());
                    var center = (boundingBox.Max + boundingBox.Min) / 2;
                    center = new XYZ(center.X, center.Y, level.Elevation);
                    return center;
                }

                return XYZ.Zero;
            }

            public override string ToString()
            {
                return $"{GetOrigin()}";
            }
        }

        public abstract class GeometryDirection
        {
            /// <summary>
            /// Zero directions are decided here, and non-zero ones go to MathUtils.Parallel.
            /// </summary>
            public bool Parallel(GeometryDirection geometryReference)
            {
                var geometryGeometryReference = geometryReference.Direction;
                if (Direction.IsZeroLength() || geometryReference.Direction.IsZeroLength())
                {
                    return Direction.IsZeroLength() && geometryReference.Direction.IsZeroLength();
                }
                return MathUtils.Parallel(Direction, geometryGeometryReference);
            }

            private bool Parallel(XYZ direction1, XYZ direction2)
            {
                if (direction1.IsZeroLength() || direction2.IsZeroLength())
                {
                    return direction1.IsZeroLength() && direction2.IsZeroLength();
                }
                return (direction1.CrossProduct(direction2)).IsZeroLength();
            }

            /// <summary>
            /// Similar means parallel and offset only across Direction: the unit vector between the
            /// origins must have a dot product with Direction of at most 1e-9 in magnitude.
            /// Example: Direction (1,0,0) with origins (0,5,0) and (0,0,0) gives dot 0, so they are
            /// similar; origins (2,0,0) and (0,0,0) give dot 1, so they are not.
            /// </summary>
            public bool Similar(GeometryDirection geometryReference)
            {
                var epsilon = 1e-9;
                return Parallel(geometryReference) && Math.Abs(Origin.Subtract(geometryReference.Origin).Normalize().DotProduct(Direction)) <= epsilon;
            }

            public abstract Reference Reference { get; }
            public abstract XYZ Direction { get; }
            public abstract XYZ ReferenceDirection { get; }
            public abstract XYZ Origin { get; }
        }
    }
}

// Part of the stand-in for Autodesk Revit: element geometry (options, geometry elements and instances, box solids with
// planar faces and edges, planes, outlines). An element's geometry is built from the model: a "box" of the JSON model
// ({"min": [x,y,z], "max": [x,y,z]}, in the element's own coordinates), a wall's location line, a grid's curve.
// Geometry ids: 0 is a grid's or model line's curve, faces of a box are 1..6 (-X, +X, -Y, +Y, -Z, +Z), edges 7..18.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public partial class Options
    {
        public View View { get; set; }
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class GeometryInstance : GeometryObject
    {
        readonly List<GeometryObject> symbol;
        internal GeometryInstance(Transform transform, IEnumerable<GeometryObject> symbol) { Transform = transform; this.symbol = symbol.ToList(); }
        public Transform Transform { get; }
        public GeometryElement GetSymbolGeometry() => new GeometryElement(symbol);
        public GeometryElement GetInstanceGeometry() => new GeometryElement(symbol.Select(g => Geometry.Transformed(g, Transform)));
    }

    public partial class Solid : GeometryObject
    {
        internal Solid(IEnumerable<Face> faces, IEnumerable<Edge> edges) { Faces = new FaceArray(faces); Edges = new EdgeArray(edges); }
        public FaceArray Faces { get; }
        public EdgeArray Edges { get; }
    }

    public partial class FaceArray : IEnumerable<Face>
    {
        readonly List<Face> items;
        internal FaceArray(IEnumerable<Face> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Face> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class EdgeArray : IEnumerable<Edge>
    {
        readonly List<Edge> items;
        internal EdgeArray(IEnumerable<Edge> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Edge> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class Face : GeometryObject
    {
        public Reference Reference { get; internal set; }
    }

    /// <summary>A rectangle: Origin is a corner, XVector and YVector span it over Width and Height.</summary>
    public partial class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ xVector, XYZ yVector, XYZ normal, double width, double height)
        {
            Origin = origin; XVector = xVector; YVector = yVector; FaceNormal = normal; Width = width; Height = height;
        }
        public XYZ Origin { get; }
        public XYZ XVector { get; }
        public XYZ YVector { get; }
        public XYZ FaceNormal { get; }
        internal double Width { get; }
        internal double Height { get; }

        internal IEnumerable<XYZ> Corners => new[] { Origin, Origin + XVector * Width, Origin + YVector * Height, Origin + XVector * Width + YVector * Height };

        /// <summary>The stand-in's own: the distance along a ray to this face, or null when the ray misses it.</summary>
        internal double? Intersect(XYZ point, XYZ direction)
        {
            var d = direction.DotProduct(FaceNormal);
            if (Math.Abs(d) < 1e-12) return null;
            var t = (Origin - point).DotProduct(FaceNormal) / d;
            if (t < 0) return null;
            var hit = point + direction * t - Origin;
            var u = hit.DotProduct(XVector);
            var v = hit.DotProduct(YVector);
            return u >= -1e-9 && u <= Width + 1e-9 && v >= -1e-9 && v <= Height + 1e-9 ? t : (double?)null;
        }
    }

    public partial class Edge : GeometryObject
    {
        readonly Curve curve;
        internal Edge(Curve curve) { this.curve = curve; }
        public Reference Reference { get; internal set; }
        public Curve AsCurve() => curve;
    }

    public partial class Plane
    {
        Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = (Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            if (normal.IsZeroLength()) throw new Exceptions.ArgumentException("The normal is a zero-length vector.");
            return new Plane(normal, origin);
        }
        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }
    }

    public partial class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public override string ToString() => $"({U}, {V})";
    }

    public partial class Element
    {
        /// <summary>The stand-in's own: a box in the element's own coordinates (JSON "box"), or null.</summary>
        internal XYZ BoxMin, BoxMax;

        public GeometryElement get_Geometry(Options options)
        {
            var objects = BuildGeometry(options?.ComputeReferences ?? false);
            return objects == null ? null : new GeometryElement(objects);
        }

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var points = WorldGeometry(false).SelectMany(Geometry.Points).ToList();
            if (points.Count == 0) return null;
            var outline = new Outline(points[0], points[0]);
            foreach (var point in points) outline.AddPoint(point);
            return new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
        }

        /// <summary>The stand-in's own: the element's geometry objects, or null when it has none.</summary>
        internal virtual IList<GeometryObject> BuildGeometry(bool references) =>
            BoxMin == null ? null : new List<GeometryObject> { Geometry.Box(this, Transform.Identity, BoxMin, BoxMax, references) };

        /// <summary>The stand-in's own: the geometry in model coordinates (instances resolved), solids split into faces and edges.</summary>
        internal IEnumerable<GeometryObject> WorldGeometry(bool references)
        {
            foreach (var g in BuildGeometry(references) ?? new List<GeometryObject>())
                foreach (var o in g is GeometryInstance i ? i.GetInstanceGeometry().AsEnumerable() : new[] { g })
                    if (o is Solid s) { foreach (var f in s.Faces) yield return f; foreach (var e in s.Edges) yield return e; }
                    else yield return o;
        }

        internal void ReadGeometryJson(JObject json)
        {
            if (json["box"] is JObject box) { BoxMin = JsonModel.ReadXYZ((JArray)box["min"]); BoxMax = JsonModel.ReadXYZ((JArray)box["max"]); }
        }

        internal void WriteGeometryJson(JObject json)
        {
            if (BoxMin != null) json["box"] = new JObject { ["min"] = JsonModel.WriteXYZ(BoxMin), ["max"] = JsonModel.WriteXYZ(BoxMax) };
        }
    }

    /// <summary>The stand-in's own geometry helpers.</summary>
    internal static class Geometry
    {
        /// <summary>A box solid from min to max in the coordinates of transform, its references on the owner.</summary>
        internal static Solid Box(Element owner, Transform transform, XYZ min, XYZ max, bool references)
        {
            var d = max - min;
            XYZ P(double x, double y, double z) => transform.OfPoint(new XYZ(x, y, z));
            XYZ V(XYZ v) => transform.OfVector(v);
            var faces = new List<Face>
            {
                new PlanarFace(P(min.X, min.Y, min.Z), V(XYZ.BasisY), V(XYZ.BasisZ), V(-XYZ.BasisX), d.Y, d.Z),
                new PlanarFace(P(max.X, min.Y, min.Z), V(XYZ.BasisY), V(XYZ.BasisZ), V(XYZ.BasisX), d.Y, d.Z),
                new PlanarFace(P(min.X, min.Y, min.Z), V(XYZ.BasisX), V(XYZ.BasisZ), V(-XYZ.BasisY), d.X, d.Z),
                new PlanarFace(P(min.X, max.Y, min.Z), V(XYZ.BasisX), V(XYZ.BasisZ), V(XYZ.BasisY), d.X, d.Z),
                new PlanarFace(P(min.X, min.Y, min.Z), V(XYZ.BasisX), V(XYZ.BasisY), V(-XYZ.BasisZ), d.X, d.Y),
                new PlanarFace(P(min.X, min.Y, max.Z), V(XYZ.BasisX), V(XYZ.BasisY), V(XYZ.BasisZ), d.X, d.Y),
            };
            var edges = new List<Edge>();
            foreach (var a in new[] { min.Y, max.Y }) foreach (var b in new[] { min.Z, max.Z }) edges.Add(new Edge(Line.CreateBound(P(min.X, a, b), P(max.X, a, b))));
            foreach (var a in new[] { min.X, max.X }) foreach (var b in new[] { min.Z, max.Z }) edges.Add(new Edge(Line.CreateBound(P(a, min.Y, b), P(a, max.Y, b))));
            foreach (var a in new[] { min.X, max.X }) foreach (var b in new[] { min.Y, max.Y }) edges.Add(new Edge(Line.CreateBound(P(a, b, min.Z), P(a, b, max.Z))));
            if (references)
            {
                for (var i = 0; i < faces.Count; i++) faces[i].Reference = new Reference(owner.Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, i + 1);
                for (var i = 0; i < edges.Count; i++) edges[i].Reference = new Reference(owner.Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, i + 7);
            }
            return new Solid(faces, edges);
        }

        /// <summary>A geometry object moved by a transform, keeping its references.</summary>
        internal static GeometryObject Transformed(GeometryObject g, Transform t)
        {
            switch (g)
            {
                case PlanarFace f: return new PlanarFace(t.OfPoint(f.Origin), t.OfVector(f.XVector), t.OfVector(f.YVector), t.OfVector(f.FaceNormal), f.Width, f.Height) { Reference = f.Reference };
                case Edge e: return new Edge(e.AsCurve().CreateTransformed(t)) { Reference = e.Reference };
                case Curve c: var moved = c.CreateTransformed(t); moved.Reference = c.Reference; return moved;
                case Solid s: return new Solid(s.Faces.Select(f => (Face)Transformed(f, t)), s.Edges.Select(e => (Edge)Transformed(e, t)));
                case GeometryInstance i: return new GeometryInstance(t.Multiply(i.Transform), i.GetSymbolGeometry());
                default: return g;
            }
        }

        internal static IEnumerable<XYZ> Points(GeometryObject g)
        {
            switch (g)
            {
                case PlanarFace f: return f.Corners;
                case Edge e: return new[] { e.AsCurve().GetEndPoint(0), e.AsCurve().GetEndPoint(1) };
                case Curve c when c.IsBound: return new[] { c.GetEndPoint(0), c.GetEndPoint(1) };
                default: return Enumerable.Empty<XYZ>();
            }
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The stand-in's own tolerance for thin geometry and parallel directions, in feet.</summary>
        public static double MinimumThickness => 0.0026;
    }
}

// Part of the stand-in for Autodesk Revit: dimensions and dimension types. A dimension measures its references along
// one direction in the view's plane: the direction the first face, line or edge gives (a face's normal, the normal of
// a line in the view), else the given line's; every reference must be measurable along it. A dimension with two
// references has a Value and no segments; with more, one segment per gap and no Value.
// JSON: {"class":"DimensionType","name":"Linear","styleType":"Linear"},
//       {"class":"Dimension","view":id,"type":id,"references":[stable representations],"line":[[origin],[direction]],"value":v,"segments":[v,...]}
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum DimensionStyleType { Linear, Diameter }

    public partial class DimensionType : ElementType
    {
        public DimensionStyleType StyleType { get; internal set; } = DimensionStyleType.Linear;

        public ICollection<ElementId> GetSimilarTypes() =>
            Document.Elements.OfType<DimensionType>().Where(t => t.StyleType == StyleType).Select(t => t.Id).ToList();

        internal override void ReadJson(JObject json) { if (json["styleType"] != null) StyleType = (DimensionStyleType)Enum.Parse(typeof(DimensionStyleType), (string)json["styleType"]); }
        internal override void WriteJson(JObject json) { json["styleType"] = StyleType.ToString(); }
    }

    public partial class ReferenceArray : IEnumerable<Reference>
    {
        readonly List<Reference> items = new List<Reference>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Reference reference) => items.Add(reference);
        public Reference get_Item(int index) => items[index];
        public void Clear() => items.Clear();
        public IEnumerator<Reference> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DimensionSegment
    {
        readonly Dimension dimension;
        string valueOverride = "";
        internal DimensionSegment(Dimension dimension, double value) { this.dimension = dimension; Value = value; }
        public double? Value { get; }
        public string ValueOverride
        {
            get => valueOverride;
            set
            {
                dimension.Document?.EnsureModifiable();
                var old = valueOverride;
                valueOverride = value ?? "";
                dimension.Document?.Record(() => valueOverride = old);
                dimension.Document?.Modified(dimension);
            }
        }
    }

    public partial class DimensionSegmentArray : IEnumerable<DimensionSegment>
    {
        readonly List<DimensionSegment> items;
        internal DimensionSegmentArray(IEnumerable<DimensionSegment> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public DimensionSegment get_Item(int index) => items[index];
        public IEnumerator<DimensionSegment> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Dimension : Element
    {
        List<Reference> references = new List<Reference>();
        List<string> stableReferences;
        List<DimensionSegment> segments = new List<DimensionSegment>();
        Line line;
        double? value;

        public ReferenceArray References
        {
            get
            {
                if (stableReferences != null) { references = stableReferences.Select(s => Reference.ParseFromStableRepresentation(Document, s)).ToList(); stableReferences = null; }
                var array = new ReferenceArray();
                foreach (var reference in references) array.Append(reference);
                return array;
            }
        }

        public DimensionSegmentArray Segments => new DimensionSegmentArray(segments);
        public int NumberOfSegments => segments.Count;
        public double? Value => value;
        public Curve Curve => line;
        public XYZ Origin { get; private set; }
        public XYZ LeaderEndPosition => Origin;
        public View View => Document?.GetElement(OwnerViewId) as View;
        public DimensionType DimensionType { get => Document?.GetElement(TypeId) as DimensionType; set => ChangeTypeId(value.Id); }

        /// <summary>The stand-in's own: measures the references along the direction they give (see the top of the file).</summary>
        internal void Measure(Document document, View view, Line dimensionLine, IList<Reference> refs)
        {
            if (refs.Count < 2) throw new Exceptions.ArgumentException("A dimension needs at least two references.");
            var normal = (view as View3D)?.SketchPlane?.GetPlane().Normal ?? view.ViewDirection;
            var targets = refs.Select(r => r?.Resolve(document) ?? throw new Exceptions.ArgumentException("One of the references is not valid for a dimension.")).ToList();
            XYZ InPlane(XYZ v) => v - normal * v.DotProduct(normal);
            XYZ direction = null;
            foreach (var target in targets)
            {
                var given = target is PlanarFace f ? InPlane(f.FaceNormal) : target is Line l ? l.Direction.CrossProduct(normal) : null;
                if (given != null && given.IsZeroLength()) throw new Exceptions.ArgumentException("A reference is parallel to the view and cannot be dimensioned in it.");
                if (direction == null && given != null) direction = given.Normalize();
            }
            direction = direction ?? InPlane(dimensionLine.Direction).Normalize();
            if (direction.IsZeroLength()) throw new Exceptions.ArgumentException("The dimension line is perpendicular to the view.");
            if (direction.DotProduct(dimensionLine.Direction) < 0) direction = -direction;
            var positions = new List<double>();
            foreach (var target in targets)
            {
                var ok = target is PlanarFace f ? Math.Abs(InPlane(f.FaceNormal).Normalize().DotProduct(direction)) > 1 - 1e-6
                    : target is Line l ? Math.Abs(l.Direction.DotProduct(direction)) < 1e-6
                    : target is XYZ;
                if (!ok) throw new Exceptions.ArgumentException("The references are not parallel to each other.");
                var point = target is PlanarFace pf ? pf.Origin : target is Line pl ? pl.Origin : (XYZ)target;
                positions.Add(point.DotProduct(direction));
            }
            positions.Sort();
            references = refs.ToList();
            segments = positions.Count > 2 ? positions.Skip(1).Select((p, i) => new DimensionSegment(this, p - positions[i])).ToList() : new List<DimensionSegment>();
            value = positions.Count == 2 ? positions[1] - positions[0] : (double?)null;
            var origin = dimensionLine.Origin;
            line = Line.CreateUnbound(origin, direction);
            Origin = origin + direction * ((positions[0] + positions[positions.Count - 1]) / 2 - origin.DotProduct(direction));
        }

        internal override void Move(XYZ translation)
        {
            var oldLine = line;
            var oldOrigin = Origin;
            line = Line.CreateUnbound(line.Origin + translation, line.Direction);
            Origin = Origin + translation;
            Document?.Record(() => { line = oldLine; Origin = oldOrigin; });
        }

        internal override void ReadJson(JObject json)
        {
            stableReferences = json["references"]?.Select(t => (string)t).ToList();
            if (json["line"] is JArray l) { line = Line.CreateUnbound(JsonModel.ReadXYZ((JArray)l[0]), JsonModel.ReadXYZ((JArray)l[1])); Origin = line.Origin; }
            value = (double?)json["value"];
            segments = json["segments"]?.Select(t => new DimensionSegment(this, (double)t)).ToList() ?? new List<DimensionSegment>();
        }

        internal override void WriteJson(JObject json)
        {
            json["references"] = new JArray(stableReferences?.ToArray() ?? references.Select(r => (object)r.ConvertToStableRepresentation(Document)).ToArray());
            if (line != null) json["line"] = new JArray(JsonModel.WriteXYZ(Origin ?? line.Origin), JsonModel.WriteXYZ(line.Direction));
            if (value != null) json["value"] = value;
            if (segments.Count > 0) json["segments"] = new JArray(segments.Select(s => (object)s.Value).ToArray());
        }
    }
}

// Part of the stand-in for Autodesk Revit: references to elements and to their faces, edges, curves and end points,
// with stable representations "<UniqueId>", "<UniqueId>:<geometry id>:SURFACE", ":<id>:LINEAR" and ":<id>:LINEAR/<end>".
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE }

    public partial class Reference
    {
        internal Reference(ElementId elementId, ElementReferenceType type, int geometryId) { ElementId = elementId; Type = type; GeometryId = geometryId; }

        internal ElementReferenceType Type { get; set; }
        internal int GeometryId { get; set; } = -1;

        public ElementReferenceType ElementReferenceType => Index >= 0 ? ElementReferenceType.REFERENCE_TYPE_LINEAR : Type;
        public UV UVPoint { get; internal set; }

        public string ConvertToStableRepresentation(Document document)
        {
            var uniqueId = document.GetElement(ElementId)?.UniqueId
                ?? throw new Exceptions.ArgumentException("The reference does not belong to the document.");
            if (ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_NONE) return uniqueId;
            var kind = ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE ? "SURFACE" : "LINEAR";
            return $"{uniqueId}:{GeometryId}:{kind}" + (Index >= 0 ? $"/{Index}" : "");
        }

        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            var parts = (representation ?? "").Split(':');
            var element = document.GetElement(parts[0]);
            if (element == null || (parts.Length != 1 && parts.Length != 3))
                throw new Exceptions.ArgumentException("The stable representation is not a reference of the document.");
            if (parts.Length == 1) return new Reference(element);
            var kind = parts[2].Split('/');
            if (!int.TryParse(parts[1], out var id) || (kind[0] != "SURFACE" && kind[0] != "LINEAR"))
                throw new Exceptions.ArgumentException("The stable representation is not a reference of the document.");
            var reference = new Reference(element.Id, kind[0] == "SURFACE" ? ElementReferenceType.REFERENCE_TYPE_SURFACE : ElementReferenceType.REFERENCE_TYPE_LINEAR, id);
            if (kind.Length == 2) reference = new Reference(reference, int.Parse(kind[1]));
            if (reference.Resolve(document) == null)
                throw new Exceptions.ArgumentException("The stable representation is not a reference of the document.");
            return reference;
        }

        /// <summary>The stand-in's own: what the reference points at, in model coordinates: a PlanarFace, a Curve or an XYZ (null if nothing).</summary>
        internal object Resolve(Document document)
        {
            var element = document.GetElement(ElementId);
            if (element == null) return null;
            object target;
            if (Type == ElementReferenceType.REFERENCE_TYPE_NONE)
                target = element.ReferencedGeometry();
            else if (element is Level level && GeometryId == 0)
                target = new PlanarFace(new XYZ(0, 0, level.Elevation), XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, double.PositiveInfinity, double.PositiveInfinity);
            else
            {
                var found = element.WorldGeometry(true).FirstOrDefault(g =>
                    ((g as Face)?.Reference ?? (g as Edge)?.Reference ?? (g as Curve)?.Reference) is Reference r && r.Type == Type && r.GeometryId == GeometryId);
                target = found is Edge edge ? edge.AsCurve() : found;
            }
            if (Index >= 0) return target is Curve curve && curve.IsBound && Index < 2 ? curve.GetEndPoint(Index) : null;
            return target;
        }
    }

    public partial class Element
    {
        /// <summary>The stand-in's own: what a reference to the whole element points at (a curve, a point, or null).</summary>
        internal virtual object ReferencedGeometry() =>
            Location is LocationCurve lc ? lc.Curve : Location is LocationPoint lp ? (object)lp.Point : null;
    }

    public partial class Level
    {
        public Reference GetPlaneReference() => new Reference(Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, 0);
    }

    public partial class Document
    {
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);
    }
}

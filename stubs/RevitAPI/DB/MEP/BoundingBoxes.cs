// Part of the stand-in for Autodesk Revit: element bounding boxes (from the model's "box", or around the location
// point or curve), outlines and the bounding box filter; dependent elements (hosted instances and sub-components).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>A family instance's model box, else a box around the location: half a foot around a point, the
        /// curve's ends widened by half the size of an MEP curve.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (this is FamilyInstance instance && instance.box != null) return new BoundingBoxXYZ { Min = instance.box.Min, Max = instance.box.Max };
            if (Location is LocationPoint point)
            {
                var half = new XYZ(0.5, 0.5, 0.5);
                return new BoundingBoxXYZ { Min = point.Point - half, Max = point.Point + half };
            }
            if (Location is LocationCurve curve)
            {
                var a = curve.Curve.GetEndPoint(0);
                var b = curve.Curve.GetEndPoint(1);
                var mep = this as MEPCurve;
                var r = mep == null ? 0 : Math.Max(mep.Diameter, Math.Max(mep.Width, mep.Height)) / 2;
                return new BoundingBoxXYZ
                {
                    Min = new XYZ(Math.Min(a.X, b.X) - r, Math.Min(a.Y, b.Y) - r, Math.Min(a.Z, b.Z) - r),
                    Max = new XYZ(Math.Max(a.X, b.X) + r, Math.Max(a.Y, b.Y) + r, Math.Max(a.Z, b.Z) + r),
                };
            }
            return null;
        }

        /// <summary>Family instances hosted by this element or nested in it, and the instances of a type.</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            var dependents = Document.Elements.Where(e =>
                e is FamilyInstance f && (f.hostId == Id || f.superComponentId == Id) || this is ElementType && e.TypeId == Id);
            return dependents.Where(e => filter == null || filter.PassesFilter(e)).Select(e => e.Id).ToList();
        }
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        public bool Intersects(Outline other, double tolerance) =>
            MinimumPoint.X <= other.MaximumPoint.X + tolerance && other.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= other.MaximumPoint.Y + tolerance && other.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= other.MaximumPoint.Z + tolerance && other.MinimumPoint.Z <= MaximumPoint.Z + tolerance;

        public bool ContainsOtherOutline(Outline other, double tolerance) => Contains(other.MinimumPoint, tolerance) && Contains(other.MaximumPoint, tolerance);

        public bool Contains(XYZ point, double tolerance) =>
            point.X >= MinimumPoint.X - tolerance && point.X <= MaximumPoint.X + tolerance &&
            point.Y >= MinimumPoint.Y - tolerance && point.Y <= MaximumPoint.Y + tolerance &&
            point.Z >= MinimumPoint.Z - tolerance && point.Z <= MaximumPoint.Z + tolerance;
    }

    public partial class BoundingBoxIntersectsFilter : ElementFilter
    {
        readonly Outline outline;
        readonly double tolerance;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) { this.outline = outline; this.tolerance = tolerance; }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline) { Inverted = inverted; }

        internal override bool Matches(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && new Outline(box.Min, box.Max).Intersects(outline, tolerance);
        }
    }
}

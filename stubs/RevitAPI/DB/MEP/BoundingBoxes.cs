// Part of the stand-in for Autodesk Revit: element bounding boxes (from the model's "box", or around the location
// point or curve), outlines and the bounding box filter; dependent elements (hosted instances and sub-components).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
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

// Part of the stand-in for Autodesk Revit: ray casting against the faces of the elements that pass a filter.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FindReferenceTarget { Element, Edge, Curve, Face, All }

    public partial class ReferenceWithContext
    {
        readonly Reference reference;
        internal ReferenceWithContext(Reference reference, double proximity) { this.reference = reference; Proximity = proximity; }
        public double Proximity { get; }
        public Reference GetReference() => reference;
    }

    public partial class ReferenceIntersector
    {
        readonly ElementFilter filter;
        readonly FindReferenceTarget target;
        readonly View3D view;

        public ReferenceIntersector(View3D view3d) : this((ElementFilter)null, FindReferenceTarget.Element, view3d) { }
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
        {
            this.filter = filter;
            target = targetType;
            view = view3d ?? throw new Exceptions.ArgumentNullException("view3d");
        }

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var ray = direction.Normalize();
            var found = new List<ReferenceWithContext>();
            foreach (var element in view.Document.Elements.Where(e => !(e is ElementType) && (filter == null || filter.PassesFilter(e))))
                foreach (var face in element.WorldGeometry(true).OfType<PlanarFace>())
                    if (face.Intersect(origin, ray) is double t)
                    {
                        var reference = target == FindReferenceTarget.Face ? new Reference(element.Id, face.Reference.Type, face.Reference.GeometryId) : new Reference(element);
                        reference.GlobalPoint = origin + ray * t;
                        found.Add(new ReferenceWithContext(reference, t));
                    }
            return found.OrderBy(r => r.Proximity).ToList();
        }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();
    }
}

// Part of the stand-in for Autodesk Revit: the solid of an MEP curve (conduit, cable tray): a box along its line whose
// section is the conduit's diameter, or the cable tray's width and height. A curve with no size has no solid.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        internal IList<GeometryObject> WithSectionSolid(IList<GeometryObject> objects, Line line, bool references)
        {
            var width = Diameter > 0 ? Diameter : Width;
            var height = Diameter > 0 ? Diameter : Height;
            if (width <= 0 || height <= 0 || line.Length <= 0) return objects;
            var direction = line.Direction;
            var side = XYZ.BasisZ.CrossProduct(direction);
            side = side.IsZeroLength() ? XYZ.BasisY : side.Normalize();
            var transform = Transform.Identity;
            transform.Origin = line.GetEndPoint(0);
            transform.BasisX = direction;
            transform.BasisY = side;
            transform.BasisZ = direction.CrossProduct(side);
            objects.Add(Geometry.Box(this, transform, new XYZ(0, -width / 2, -height / 2), new XYZ(line.Length, width / 2, height / 2), references));
            return objects;
        }
    }
}

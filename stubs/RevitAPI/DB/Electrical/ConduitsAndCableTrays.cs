// Part of the stand-in for Autodesk Revit: conduits and cable trays with their types, and the solid of an MEP curve:
// a box along its line whose section is the conduit's diameter (RBS_CONDUIT_DIAMETER_PARAM) or the cable tray's width
// and height (RBS_CABLETRAY_WIDTH_PARAM, RBS_CABLETRAY_HEIGHT_PARAM). A curve with no size has no solid.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        double SectionSize(string parameter) => LookupParameter(parameter)?.AsDouble() ?? 0;

        internal IList<GeometryObject> WithSectionSolid(IList<GeometryObject> objects, Line line, bool references)
        {
            var diameter = SectionSize("RBS_CONDUIT_DIAMETER_PARAM");
            var width = diameter > 0 ? diameter : SectionSize("RBS_CABLETRAY_WIDTH_PARAM");
            var height = diameter > 0 ? diameter : SectionSize("RBS_CABLETRAY_HEIGHT_PARAM");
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

    public partial class MEPCurveType : ElementType { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTrayConduitBase : MEPCurve { }

    public partial class Conduit : CableTrayConduitBase { }

    public partial class CableTray : CableTrayConduitBase { }

    public partial class ConduitType : MEPCurveType { }

    public partial class CableTrayType : MEPCurveType { }
}

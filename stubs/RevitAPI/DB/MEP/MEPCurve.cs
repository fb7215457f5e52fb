// Part of the stand-in for Autodesk Revit: MEP curves (conduits, cable trays) lie on their location curve and have
// a connector at each end. Their size is in their built-in parameters (diameter, or width and height).
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve : Element
    {
        public ConnectorManager ConnectorManager => Connectors.ManagerOf(this);
        public double Diameter => get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM)?.AsDouble() ?? 0;
        public double Width => get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM)?.AsDouble() ?? 0;
        public double Height => get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM)?.AsDouble() ?? 0;

        internal override void ReadJson(JObject json) => Connectors.Read(this, json);
        internal override void WriteJson(JObject json) => Connectors.Write(this, json);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class Conduit : CableTrayConduitBase { }

    public partial class CableTray : CableTrayConduitBase { }
}

// Part of the stand-in for Autodesk Revit: views.
namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, Report, DraftingView, Legend, AreaPlan, Section, Detail, PanelSchedule, Walkthrough, Internal }

    public partial class View : Element
    {
        public ViewType ViewType { get; internal set; } = ViewType.FloorPlan;
        public bool IsTemplate { get; internal set; }
        public int Scale { get; set; } = 100;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;

        internal override void ReadJson(Newtonsoft.Json.Linq.JObject json)
        {
            if (json["viewType"] != null) ViewType = (ViewType)System.Enum.Parse(typeof(ViewType), (string)json["viewType"]);
            if (json["scale"] != null) Scale = (int)json["scale"];
        }

        internal override void WriteJson(Newtonsoft.Json.Linq.JObject json)
        {
            json["viewType"] = ViewType.ToString();
            json["scale"] = Scale;
        }
    }

    public partial class ViewPlan : View { }

    public partial class Level : Element
    {
        public double Elevation { get; internal set; }

        internal override void ReadJson(Newtonsoft.Json.Linq.JObject json) { Elevation = (double?)json["elevation"] ?? 0; }
        internal override void WriteJson(Newtonsoft.Json.Linq.JObject json) { json["elevation"] = Elevation; }
    }
}

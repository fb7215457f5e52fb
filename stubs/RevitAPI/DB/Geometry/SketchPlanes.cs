// Part of the stand-in for Autodesk Revit: sketch planes, model curves, reference planes, 3D views and view family types.
// JSON: {"class":"SketchPlane","origin":[x,y,z],"normal":[x,y,z]}, {"class":"ModelLine","location":{"curve":...}},
//       {"class":"View3D","sketchPlane":id}, {"class":"ViewFamilyType","viewFamily":"ThreeDimensional"}
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid, ThreeDimensional, Walkthrough, FloorPlan, CeilingPlan, AreaPlan, Section, Elevation, Detail, Drafting, Legend, Schedule }

    public partial class SketchPlane : Element
    {
        Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);

        public static SketchPlane Create(Document document, Plane plane) => document.CreateElement(new SketchPlane { plane = plane, Name = "Sketch Plane" });
        public Plane GetPlane() => plane;

        internal override void ReadJson(JObject json)
        {
            plane = Plane.CreateByNormalAndOrigin(json["normal"] is JArray n ? JsonModel.ReadXYZ(n) : XYZ.BasisZ, json["origin"] is JArray o ? JsonModel.ReadXYZ(o) : XYZ.Zero);
        }

        internal override void WriteJson(JObject json) { json["origin"] = JsonModel.WriteXYZ(plane.Origin); json["normal"] = JsonModel.WriteXYZ(plane.Normal); }
    }

    public partial class CurveElement : Element
    {
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;

        public Curve GeometryCurve
        {
            get
            {
                var curve = (Location as LocationCurve)?.Curve;
                if (curve is Line line) return GeometryLine(line, new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, 0));
                return curve;
            }
        }

        public SketchPlane SketchPlane => Document?.GetElement(sketchPlaneId) as SketchPlane;

        internal override System.Collections.Generic.IList<GeometryObject> BuildGeometry(bool references) =>
            Location is LocationCurve lc && lc.Curve is Line line
                ? new System.Collections.Generic.List<GeometryObject> { GeometryLine(line, references ? new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, 0) : null) }
                : null;

        /// <summary>The stand-in's own: a copy of a line that carries a reference.</summary>
        static Line GeometryLine(Line line, Reference reference)
        {
            var copy = line.IsBound ? Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(1)) : Line.CreateUnbound(line.Origin, line.Direction);
            copy.Reference = reference;
            return copy;
        }
    }

    public partial class ModelCurve : CurveElement { }

    public partial class ModelLine : ModelCurve { }

    public partial class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; internal set; }
        public XYZ FreeEnd { get; internal set; }
        public XYZ Normal { get; internal set; }
    }

    public partial class View
    {
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;
        internal bool showActiveWorkPlane;

        public SketchPlane SketchPlane
        {
            get => Document?.GetElement(sketchPlaneId) as SketchPlane;
            set
            {
                Document?.EnsureModifiable();
                var old = sketchPlaneId;
                sketchPlaneId = value?.Id ?? ElementId.InvalidElementId;
                Document?.Record(() => sketchPlaneId = old);
                Document?.Modified(this);
            }
        }

        public void ShowActiveWorkPlane() { if (SketchPlane == null) throw new Exceptions.InvalidOperationException("The view has no work plane."); showActiveWorkPlane = true; }
        public void HideActiveWorkPlane() { showActiveWorkPlane = false; }
    }

    public partial class View3D : View
    {
        View3D() { ViewType = ViewType.ThreeD; ViewDirection = new XYZ(-1, -1, 1).Normalize(); RightDirection = new XYZ(1, -1, 0).Normalize(); UpDirection = ViewDirection.CrossProduct(RightDirection); }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Exceptions.ArgumentException("The view family type is not a 3D view type.");
            return document.CreateElement(new View3D { Name = "{3D}", TypeId = viewFamilyTypeId });
        }

        internal override void ReadJson(JObject json)
        {
            base.ReadJson(json);
            if (json["sketchPlane"] != null) sketchPlaneId = new ElementId((long)json["sketchPlane"]);
        }

        internal override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            if (sketchPlaneId != ElementId.InvalidElementId) json["sketchPlane"] = sketchPlaneId.Value;
        }
    }

    public partial class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }

        internal override void ReadJson(JObject json) { if (json["viewFamily"] != null) ViewFamily = (ViewFamily)Enum.Parse(typeof(ViewFamily), (string)json["viewFamily"]); }
        internal override void WriteJson(JObject json) { json["viewFamily"] = ViewFamily.ToString(); }
    }
}

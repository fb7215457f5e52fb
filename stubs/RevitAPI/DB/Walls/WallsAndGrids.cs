// Part of the stand-in for Autodesk Revit: walls (a box along the location line, Width across it and "height" up),
// grids (a line, geometry id 0), the box geometry of family instances (placed by the location point and rotation),
// the centre line of MEP curves, and moving elements.
// JSON: {"class":"Wall","category":"OST_Walls","location":{"curve":[[x,y,z],[x,y,z]]},"width":0.5,"height":10},
//       {"class":"Grid","category":"OST_Grids","name":"A","curve":[[x,y,z],[x,y,z]]},
//       {"class":"FamilyInstance","location":{"point":[x,y,z],"rotation":r},"box":{"min":[x,y,z],"max":[x,y,z]}}
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Wall : Element
    {
        public double Width { get; internal set; } = 0.5;
        internal double Height { get; set; } = 10;

        /// <summary>The direction across the wall, to the right of its location line.</summary>
        public XYZ Orientation => Location is LocationCurve lc && lc.Curve is Line line ? line.Direction.CrossProduct(XYZ.BasisZ) : XYZ.BasisY;

        internal override IList<GeometryObject> BuildGeometry(bool references)
        {
            if (!(Location is LocationCurve lc) || !(lc.Curve is Line line)) return null;
            var transform = Transform.Identity;
            transform.Origin = line.GetEndPoint(0);
            transform.BasisX = Orientation;
            transform.BasisY = line.Direction;
            transform.BasisZ = XYZ.BasisZ;
            return new List<GeometryObject> { Geometry.Box(this, transform, new XYZ(-Width / 2, 0, 0), new XYZ(Width / 2, line.Length, Height), references) };
        }

        internal override void ReadJson(JObject json) { Width = (double?)json["width"] ?? Width; Height = (double?)json["height"] ?? Height; }
        internal override void WriteJson(JObject json) { json["width"] = Width; json["height"] = Height; }
    }

    public partial class Grid : Element
    {
        public Curve Curve { get; internal set; }

        internal override IList<GeometryObject> BuildGeometry(bool references)
        {
            if (Curve == null) return null;
            var line = Line.CreateBound(Curve.GetEndPoint(0), Curve.GetEndPoint(1));
            if (references) line.Reference = new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, 0);
            return new List<GeometryObject> { line };
        }

        internal override object ReferencedGeometry() => Curve;

        internal override void ReadJson(JObject json)
        {
            if (json["curve"] is JArray c) Curve = Line.CreateBound(JsonModel.ReadXYZ((JArray)c[0]), JsonModel.ReadXYZ((JArray)c[1]));
        }

        internal override void WriteJson(JObject json)
        {
            if (Curve != null) json["curve"] = new JArray(JsonModel.WriteXYZ(Curve.GetEndPoint(0)), JsonModel.WriteXYZ(Curve.GetEndPoint(1)));
        }
    }

    public partial class FamilyInstance : Element
    {
        internal override IList<GeometryObject> BuildGeometry(bool references)
        {
            if (BoxMin == null) return null;
            var location = Location as LocationPoint;
            var transform = Transform.CreateRotation(XYZ.BasisZ, location?.Rotation ?? 0);
            transform.Origin = location?.Point ?? XYZ.Zero;
            return new List<GeometryObject> { new GeometryInstance(transform, new GeometryObject[] { Geometry.Box(this, Transform.Identity, BoxMin, BoxMax, references) }) };
        }
    }

    public partial class MEPCurve : Element
    {
        internal override IList<GeometryObject> BuildGeometry(bool references)
        {
            if (!(Location is LocationCurve lc) || !(lc.Curve is Line line)) return null;
            var copy = Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(1));
            if (references) copy.Reference = new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, 0);
            return WithSectionSolid(new List<GeometryObject> { copy }, line, references);
        }
    }

    public partial class Element
    {
        /// <summary>The stand-in's own: moves the element's location (dimensions move their line).</summary>
        internal virtual void Move(XYZ translation)
        {
            var location = Location;
            if (location is LocationPoint lp) { var old = lp.Point; lp.Point = old + translation; Document?.Record(() => lp.Point = old); }
            else if (location is LocationCurve lc) { var old = lc.Curve; lc.Curve = old.CreateTransformed(Transform.CreateTranslation(translation)); Document?.Record(() => lc.Curve = old); }
            else throw new Exceptions.ArgumentException("The element cannot be moved.");
        }
    }

    public static partial class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            document.EnsureModifiable();
            var element = document.GetElement(elementToMove) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
            element.Move(translation);
            document.Modified(element);
        }
    }
}

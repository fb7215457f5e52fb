// Part of the stand-in for Autodesk Revit: connector shape, coordinate system and size (radius, width, height), and the
// family connector info that tells which family parameter drives a connector's size.
// JSON (on a connector of a family instance): "shape": "Round"|"Rectangular"|"Oval", "direction": [x,y,z] (the
// connector's BasisZ, pointing out of the element), "radius", "width", "height", "associated": {"CONNECTOR_RADIUS": id
// of the ParameterElement whose instance parameter (by name) drives the size}. An MEP curve's connectors take the
// curve's size and point out of its ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }

    public partial class Connector
    {
        ConnectorProfileType? shape;
        internal XYZ direction;
        double radius = 1.0 / 24, width = 1.0 / 3, height = 1.0 / 6;
        internal readonly Dictionary<BuiltInParameter, ElementId> associated = new Dictionary<BuiltInParameter, ElementId>();

        public ConnectorProfileType Shape => shape ?? (Owner is Electrical.CableTray ? ConnectorProfileType.Rectangular : ConnectorProfileType.Round);

        public Transform CoordinateSystem
        {
            get
            {
                var z = Direction();
                var x = (Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(z).Normalize();
                var t = Transform.Identity;
                t.Origin = Origin;
                t.BasisX = x;
                t.BasisY = z.CrossProduct(x);
                t.BasisZ = z;
                return t;
            }
        }

        public double Radius
        {
            get => Owner is MEPCurve curve ? curve.Diameter / 2 : Driven(BuiltInParameter.CONNECTOR_RADIUS, out var p) ? p.AsDouble() : Driven(BuiltInParameter.CONNECTOR_DIAMETER, out p) ? p.AsDouble() / 2 : radius;
            set => SetSize(() => radius, v => radius = v, value, ConnectorProfileType.Round, BuiltInParameter.CONNECTOR_RADIUS, BuiltInParameter.CONNECTOR_DIAMETER);
        }

        public double Width
        {
            get => Owner is MEPCurve curve ? curve.Width : Driven(BuiltInParameter.CONNECTOR_WIDTH, out var p) ? p.AsDouble() : width;
            set => SetSize(() => width, v => width = v, value, ConnectorProfileType.Rectangular, BuiltInParameter.CONNECTOR_WIDTH);
        }

        public double Height
        {
            get => Owner is MEPCurve curve ? curve.Height : Driven(BuiltInParameter.CONNECTOR_HEIGHT, out var p) ? p.AsDouble() : height;
            set => SetSize(() => height, v => height = v, value, ConnectorProfileType.Rectangular, BuiltInParameter.CONNECTOR_HEIGHT);
        }

        public MEPConnectorInfo GetMEPConnectorInfo() => Owner is FamilyInstance ? new MEPFamilyConnectorInfo(this) : null;

        /// <summary>A connector of an MEP curve points out of its end; a family connector along its own direction
        /// turned with the instance.</summary>
        XYZ Direction()
        {
            if (Owner is MEPCurve && Owner.Location is LocationCurve location && Id < 2)
            {
                var along = (location.Curve.GetEndPoint(1) - location.Curve.GetEndPoint(0)).Normalize();
                return Id == 0 ? -along : along;
            }
            return direction ?? XYZ.BasisZ;
        }

        bool Driven(BuiltInParameter builtIn, out Parameter parameter)
        {
            parameter = null;
            return associated.TryGetValue(builtIn, out var id) && Owner.Document?.GetElement(id) is Element family && (parameter = Owner.LookupParameter(family.Name)) != null;
        }

        void SetSize(Func<double> get, Action<double> set, double value, ConnectorProfileType kind, params BuiltInParameter[] drivers)
        {
            if (Owner is MEPCurve) throw new Exceptions.InvalidOperationException("The size of an MEP curve's connector follows the curve.");
            if ((kind == ConnectorProfileType.Round) != (Shape == ConnectorProfileType.Round)) throw new Exceptions.InvalidOperationException($"The connector's shape is {Shape}.");
            if (drivers.Any(d => Driven(d, out _))) throw new Exceptions.InvalidOperationException("The connector's size is driven by a family parameter.");
            if (value <= 0) throw new Exceptions.ArgumentException("The size must be positive.");
            var document = Owner.Document;
            document.EnsureModifiable();
            var old = get();
            set(value);
            document.Record(() => set(old));
            document.Modified(Owner);
        }

        internal void ReadJson(JObject json)
        {
            if (json["shape"] != null) shape = (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), (string)json["shape"]);
            if (json["direction"] is JArray d) direction = JsonModel.ReadXYZ(d).Normalize();
            if (json["systemType"] != null) electricalSystemType = (Electrical.ElectricalSystemType)Enum.Parse(typeof(Electrical.ElectricalSystemType), (string)json["systemType"]);
            radius = (double?)json["radius"] ?? radius;
            width = (double?)json["width"] ?? width;
            height = (double?)json["height"] ?? height;
            foreach (var p in (json["associated"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                associated[(BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), p.Name)] = new ElementId((long)p.Value);
        }

        internal JObject WriteJson(JObject json)
        {
            if (Owner is MEPCurve) return json;
            json["shape"] = Shape.ToString();
            if (direction != null) json["direction"] = JsonModel.WriteXYZ(direction);
            if (electricalSystemType != null) json["systemType"] = electricalSystemType.ToString();
            json["radius"] = radius;
            json["width"] = width;
            json["height"] = height;
            if (associated.Count > 0) json["associated"] = new JObject(associated.Select(a => new JProperty(a.Key.ToString(), a.Value.Value)));
            return json;
        }
    }

    public partial class MEPConnectorInfo
    {
        internal MEPConnectorInfo(Connector connector) { Connector = connector; }
        internal Connector Connector { get; }
    }

    public partial class MEPFamilyConnectorInfo : MEPConnectorInfo
    {
        internal MEPFamilyConnectorInfo(Connector connector) : base(connector) { }

        /// <summary>The family parameter that drives the connector parameter, or InvalidElementId.</summary>
        public ElementId GetAssociateFamilyParameterId(ElementId connectorParameterId) =>
            Connector.associated.TryGetValue((BuiltInParameter)(int)connectorParameterId.Value, out var id) ? id : ElementId.InvalidElementId;

        /// <summary>The connector's own value of a connector parameter (its size; an electrical load from the owner's parameter).</summary>
        public ParameterValue GetConnectorParameterValue(ElementId connectorParameterId)
        {
            var builtIn = (BuiltInParameter)(int)connectorParameterId.Value;
            switch (builtIn)
            {
                case BuiltInParameter.CONNECTOR_RADIUS: return new DoubleParameterValue(Connector.Radius);
                case BuiltInParameter.CONNECTOR_DIAMETER: return new DoubleParameterValue(Connector.Radius * 2);
                default:
                    var parameter = Connector.Owner.get_Parameter(builtIn);
                    return parameter != null && parameter.StorageType == StorageType.Double ? new DoubleParameterValue(parameter.AsDouble()) : null;
            }
        }
    }
}

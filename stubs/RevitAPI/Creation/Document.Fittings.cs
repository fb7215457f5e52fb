// Part of the stand-in for Autodesk Revit: MEP fittings made between connectors (elbow, union, transition, tee). A
// fitting is a family instance of the curve type's default fitting, placed where the connectors meet, with one
// connector joined to each given connector; the MEP curves are trimmed back by the fitting's length (the size). An elbow takes only the electrical setting's specific angles (when any).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            var bend = connector1.CoordinateSystem.BasisZ.AngleTo(-connector2.CoordinateSystem.BasisZ) * 180 / Math.PI;
            if (bend < 1e-6 || bend > 180 - 1e-6) throw new Autodesk.Revit.Exceptions.InvalidOperationException("An elbow needs connectors at an angle.");
            var angles = ElectricalSetting.GetElectricalSettings(document).GetSpecificFittingAngles();
            if (angles.Count > 0 && !angles.Any(a => Math.Abs(a - bend) < 1e-6)) throw new Autodesk.Revit.Exceptions.InvalidOperationException($"No elbow of {bend:0.##} degrees is allowed.");
            return NewFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, connector1, connector2);
        }

        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2)
        {
            if (!IsInLine(connector1, connector2)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A union needs connectors in line.");
            return NewFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_UNION_PARAM, connector1, connector2);
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2)
        {
            if (!IsInLine(connector1, connector2)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transition needs connectors in line.");
            if (connector1.Shape == connector2.Shape && connector1.Shape == ConnectorProfileType.Round && Math.Abs(connector1.Radius - connector2.Radius) < 1e-9)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connectors have the same size: no transition is needed.");
            return NewFitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, connector1, connector2);
        }

        static bool IsInLine(Connector a, Connector b) => a.CoordinateSystem.BasisZ.IsAlmostEqualTo(-b.CoordinateSystem.BasisZ, 1e-6);

        FamilyInstance NewFitting(BuiltInParameter routing, params Connector[] connectors)
        {
            document.EnsureModifiable();
            var curve = connectors.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault()
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("A fitting needs a connector of an MEP curve.");
            if (connectors.Any(c => c.IsConnected)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A connector is already connected.");
            var origin = connectors[0].Origin;
            if (connectors.Skip(1).Any(c => !c.Origin.IsAlmostEqualTo(origin, 1e-6))) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connectors do not meet.");
            var symbol = (document.GetElement(curve.GetTypeId()) as MEPCurveType)?.Fitting(routing)
                ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The type has no default fitting for this.");
            var category = curve is Conduit ? BuiltInCategory.OST_ConduitFitting : BuiltInCategory.OST_CableTrayFitting;
            var fitting = new FamilyInstance { Name = symbol.Name, TypeId = symbol.Id, Category = Category.Of(category), LevelId = curve.LevelId };
            fitting.Location = new LocationPoint { Point = origin, Owner = fitting };
            document.CreateElement(fitting);
            var own = Connectors.Of(fitting);
            foreach (var other in connectors)
            {
                TrimBack(other, other.Shape == ConnectorProfileType.Round ? other.Radius * 2 : other.Width);
                var connector = new Connector(fitting, own.Count) { Origin = other.Origin, Domain = other.Domain, ConnectorType = ConnectorType.End };
                connector.direction = -other.CoordinateSystem.BasisZ;
                connector.CopySize(other);
                own.Add(connector);
            }
            for (var i = 0; i < connectors.Length; i++) own[i].ConnectTo(connectors[i]);
            return fitting;
        }

        /// <summary>The fitting takes room: the end of an MEP curve's connector moves back along the curve by the
        /// fitting's length (a family's connector stays where it is).</summary>
        static void TrimBack(Connector connector, double length)
        {
            if (!(connector.Owner is MEPCurve curve) || !(curve.Location is LocationCurve location) || connector.Id > 1) return;
            var start = location.Curve.GetEndPoint(0);
            var end = location.Curve.GetEndPoint(1);
            if (start.DistanceTo(end) <= length * 2) return;
            var point = connector.Origin - connector.CoordinateSystem.BasisZ * length;
            location.Curve = connector.Id == 0 ? Line.CreateBound(point, end) : Line.CreateBound(start, point);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        /// <summary>The stand-in's own: a new fitting connector takes the shape and size of the one it joins.</summary>
        internal void CopySize(Connector other)
        {
            shape = other.Shape;
            if (other.Shape == ConnectorProfileType.Round) radius = other.Radius;
            else { width = other.Width; height = other.Height; }
        }
    }
}

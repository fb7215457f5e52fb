using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace CableTrayConduit
{
    /// <summary>
    /// Finds the conduits that end on a cable tray (an open conduit end inside the tray, away from its ends) and the tee
    /// family type that the tray's type names in its "Tee Conduit" parameter.
    /// </summary>
    internal class TrayConnectorMapper
    {
        public FamilySymbol GetFamilySymbol(CableTrayType cableTrayType)
        {
            var name = cableTrayType?.LookupParameter(AppCableTrayConduit.ParameterName)?.AsString();
            if (string.IsNullOrWhiteSpace(name)) return null;

            return new FilteredElementCollector(cableTrayType.Document)
                .OfClass(typeof(FamilySymbol))
                .OfType<FamilySymbol>()
                .FirstOrDefault(symbol => symbol.Name == name.Trim() || $"{symbol.FamilyName}: {symbol.Name}" == name.Trim());
        }

        public IList<TrayTerminal> GetTerminals(CableTray cableTray)
        {
            var terminals = new List<TrayTerminal>();
            if (!(cableTray.Location is LocationCurve location)) return terminals;

            var document = cableTray.Document;
            var familySymbol = GetFamilySymbol(document.GetElement(cableTray.GetTypeId()) as CableTrayType);
            var curve = location.Curve;
            var reach = System.Math.Max(cableTray.Width, cableTray.Height) / 2 + 1e-6;

            foreach (var conduit in new FilteredElementCollector(document).OfClass(typeof(Conduit)).OfType<Conduit>())
            {
                foreach (var connector in ConnectorExtensions.GetConnectors(conduit).Where(c => !c.IsConnected && c.ConnectorType == ConnectorType.End))
                {
                    var projection = curve.Project(connector.Origin);
                    if (projection.Distance > reach) continue;
                    if (projection.XYZPoint.IsAlmostEqualTo(curve.GetEndPoint(0)) || projection.XYZPoint.IsAlmostEqualTo(curve.GetEndPoint(1))) continue;
                    terminals.Add(new TrayTerminal(cableTray, conduit, connector, familySymbol));
                }
            }
            return terminals;
        }
    }

    /// <summary>
    /// A conduit that ends on a cable tray: where it meets the tray's axis, and the tee to place there.
    /// </summary>
    internal class TrayTerminal
    {
        private readonly CableTray cableTray;
        private readonly Conduit conduit;
        private readonly Connector connector;
        private readonly FamilySymbol familySymbol;

        public TrayTerminal(CableTray cableTray, Conduit conduit, Connector connector, FamilySymbol familySymbol)
        {
            this.cableTray = cableTray;
            this.conduit = conduit;
            this.connector = connector;
            this.familySymbol = familySymbol;
        }

        public FamilySymbol GetFamilySymbol() => familySymbol;
        public CableTray GetCableTray() => cableTray;
        public Conduit GetConduit() => conduit;
        public Connector GetConduitConnector() => connector;

        /// <summary>The point of the tray's axis nearest the conduit's end (on its line: a tee may have cut the tray short of it).</summary>
        public XYZ GetPoint() => Line.CreateUnbound(TrayCurve().GetEndPoint(0), TrayCurve().GetEndPoint(1) - TrayCurve().GetEndPoint(0)).Project(connector.Origin).XYZPoint;

        /// <summary>At the point: BasisY along the tray, BasisZ up (the world's, or across when the tray is vertical), BasisX across.</summary>
        public Transform GetTrayTransform()
        {
            var curve = TrayCurve();
            var basisY = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
            var up = System.Math.Abs(basisY.DotProduct(XYZ.BasisZ)) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            var basisX = basisY.CrossProduct(up).Normalize();
            var transform = Transform.Identity;
            transform.Origin = GetPoint();
            transform.BasisX = basisX;
            transform.BasisY = basisY;
            transform.BasisZ = basisX.CrossProduct(basisY);
            return transform;
        }

        /// <summary>Moves the conduit's end along the conduit to the point nearest the tray's axis.</summary>
        public void AdjustBranch()
        {
            var location = (LocationCurve)conduit.Location;
            var start = location.Curve.GetEndPoint(0);
            var end = location.Curve.GetEndPoint(1);
            var direction = (end - start).Normalize();
            var point = GetPoint();
            var along = (point - connector.Origin).DotProduct(direction);
            if (DoubleExtensions.IsAlmostEqual(along, 0)) return;
            var target = connector.Origin + direction * along;
            location.Curve = connector.Id == 0 ? Line.CreateBound(target, end) : Line.CreateBound(start, target);
        }

        private Curve TrayCurve() => ((LocationCurve)cableTray.Location).Curve;
    }

    /// <summary>
    /// Joins a placed tee to the cable tray: each open tee connector to the tray connector that meets it.
    /// </summary>
    internal class ConnectorPairRegistry
    {
        public void Connect(CableTray cableTray, FamilyInstance tee)
        {
            var trayConnectors = ConnectorExtensions.GetConnectors(cableTray).Where(c => !c.IsConnected).ToList();
            foreach (var connector in ConnectorExtensions.GetConnectors(tee).Where(c => c.Shape != ConnectorProfileType.Round))
            {
                ConnectorExtensions.ConnectFirstCompatible(connector, trayConnectors);
            }
        }
    }
}

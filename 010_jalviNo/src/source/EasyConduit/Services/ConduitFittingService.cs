/*
 * Probes which conduit fittings a conduit type can produce. It builds two temporary conduits that
 * meet at the origin inside a sub-transaction, asks Revit for a union or elbow between their start
 * connectors, records the fitting's connected connectors and then rolls everything back.
 * GetElbowAngles runs the elbow probe once per angle from GetFittingAngles, using the first
 * nominal diameter from ConduitSizeService, and keeps only the angles that yielded connectors.
 * Because SubTransaction needs an open Transaction, callers must already be inside one. A failure
 * while placing a fitting is swallowed and turns into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace jalviNo.Services;

public class ConduitFittingService
{
    /// <summary>
    /// Scales the unit direction vectors, so each probe conduit runs 1000 internal units from the
    /// origin.
    /// </summary>
    const double CONDUIT_BASE_LENGTH = 1000;

    public ElementId GetUnion(ConduitType conduitType)
    {
        return conduitType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_UNION_PARAM).AsElementId();
    }

    public ElementId GetElbow(ConduitType conduitType)
    {
        return conduitType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM).AsElementId();
    }
    /// <summary>
    /// Lays the two conduits in opposite directions, normal and -normal, so their start connectors
    /// meet face to face at the origin. For example, normal (0,1,0) gives conduits ending at
    /// (0,1000,0) and (0,-1000,0). A diameter of zero or less keeps the type's own diameter.
    /// </summary>
    internal IList<ConnectorCoordinate> GetUnionConnectorCoordinate(Document document, ConduitType conduitType, double diameter = 0, XYZ normal = null)
    {
        var connectorCoordinate = new List<ConnectorCoordinate>();

        var diameterParameter = BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM;
        var domain = Domain.DomainCableTrayConduit;

        normal = normal ?? XYZ.BasisX;
        normal *= CONDUIT_BASE_LENGTH;

        // The sub-transaction is rolled back below, so neither the probe conduits nor the fitting
        // stay in the model.
        using (var transaction = new SubTransaction(document))
        {
            transaction.Start();

            var conduitA = Conduit.Create(document, conduitType.Id, XYZ.Zero, normal, ElementId.InvalidElementId);
            var conduitB = Conduit.Create(document, conduitType.Id, XYZ.Zero, -normal, ElementId.InvalidElementId);

            if (diameter > 0)
            {
                conduitA.get_Parameter(diameterParameter).Set(diameter);
                conduitB.get_Parameter(diameterParameter).Set(diameter);
            }

            // Picks the connector lying at the origin. First throws when there is none, and
            // because this sits outside the try block that exception reaches the caller instead of
            // yielding an empty list.
            var connectorA = conduitA.ConnectorManager.Connectors.OfType<Connector>().Where(e => e.Domain == domain).Where(e => e.Origin.IsZeroLength()).First();
            var connectorB = conduitB.ConnectorManager.Connectors.OfType<Connector>().Where(e => e.Domain == domain).Where(e => e.Origin.IsZeroLength()).First();
            try
            {
                var connectors = document.Create.NewUnionFitting(connectorA, connectorB)
                    .MEPModel.ConnectorManager.Connectors.OfType<Connector>()
                    .Where(e => e.Domain == domain)
                    .Where(e => e.IsConnected);

                connectorCoordinate.AddRange(connectors.Select(e => new ConnectorCoordinate(e)));
            }
            catch { }

            transaction.RollBack();
        }

        return connectorCoordinate;
    }

    /// <summary>
    /// The angle between basisX and basisY sets the bend the elbow must make; with the defaults the
    /// conduits run along +X and +Y.
    /// </summary>
    internal IList<ConnectorCoordinate> GetElbowConnectorCoordinate(Document document, ConduitType conduitType, double diameter = 0, XYZ basisX = null, XYZ basisY = null)
    {
        var connectorCoordinate = new List<ConnectorCoordinate>();

        var diameterParameter = BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM;

        basisX = basisX ?? XYZ.BasisX;
        basisY = basisY ?? XYZ.BasisY;
        basisX *= CONDUIT_BASE_LENGTH;
        basisY *= CONDUIT_BASE_LENGTH;

        using (var transaction = new SubTransaction(document))
        {
            transaction.Start();

            var conduitA = Conduit.Create(document, conduitType.Id, XYZ.Zero, basisX, ElementId.InvalidElementId);
            var conduitB = Conduit.Create(document, conduitType.Id, XYZ.Zero, basisY, ElementId.InvalidElementId);

            if (diameter > 0)
            {
                conduitA.get_Parameter(diameterParameter).Set(diameter);
                conduitB.get_Parameter(diameterParameter).Set(diameter);
            }

            var connectorsA = GetConduitConnectors(conduitA);
            var connectorsB = GetConduitConnectors(conduitB);

            var connectorA = connectorsA.First(e => e.Origin.IsZeroLength());
            var connectorB = connectorsB.First(e => e.Origin.IsZeroLength());

            try
            {
                var fitting = document.Create.NewElbowFitting(connectorA, connectorB);
                // This query is lazy and is enumerated twice, once by the check and once by
                // AddRange, and both happen before the rollback.
                var connectors = GetConduitConnectors(fitting.MEPModel)
                    .Where(e => e.IsConnected);

                // Rejects an elbow unless each of its connected connectors sits on a connected
                // probe-conduit connector and faces it; the throw lands in the catch, so the
                // result stays empty.
                if (!IsConnectorsCoordinateSystemConnected(connectors, connectorsA, connectorsB))
                {
                    throw new Exception("Curve connector fail");
                }

                connectorCoordinate.AddRange(connectors.Select(e => new ConnectorCoordinate(e)));
            }
            catch { }

            transaction.RollBack();
        }

        return connectorCoordinate;
    }

    /// <summary>
    /// Returns an empty array when the type has no elbow. Otherwise it returns the fitting angles,
    /// in GetFittingAngles order, for which an elbow could be placed and checked.
    /// </summary>
    public double[] GetElbowAngles(Document document, ConduitType conduitType)
    {
        if (conduitType.Elbow == null)
        {
            return new double[] { };
        }

        var fittingAngles = GetFittingAngles(document);

        // Keys stay unique because GetFittingAngles removes duplicates.
        var connector = new Dictionary<double, IList<ConnectorCoordinate>>();

        // Becomes 0 when the type has no size table, and then the probe keeps the conduit's
        // default diameter.
        double diameter = new ConduitSizeService().GetValidDiameter(conduitType);
        foreach (var fittingAngle in fittingAngles)
        {
            var angleRad = fittingAngle * Math.PI / 180;
            // Rotates -X by the angle about Z, so the second conduit turns that many degrees away
            // from straight. For 90 the result is (0,-1,0); for 30 it is about (-0.866,-0.5,0),
            // which is 150° from +X and a 30° bend.
            var rotation = Transform.CreateRotation(XYZ.BasisZ, angleRad);
            var angleA = XYZ.BasisX;
            var angleB = rotation.OfVector(-angleA);
            var connectorCoordinate = GetElbowConnectorCoordinate(document, conduitType, diameter, angleA, angleB);
            if (connectorCoordinate.Count > 0)
            {
                connector.Add(fittingAngle, connectorCoordinate);
            }
        }

        return connector.Keys.ToArray();
    }

    /// <summary>
    /// Collects every conduit type in the document and materializes the result into a list.
    /// </summary>
    public IEnumerable<ConduitType> Select(Document document)
    {
        return new FilteredElementCollector(document)
            .WhereElementIsElementType()
            .OfClass(typeof(ConduitType))
            .OfType<ConduitType>()
            .ToList();
    }

    /// <summary>
    /// Combines the electrical settings' specific angles with their complements to 90, sorts them,
    /// removes duplicates and keeps only positive values. Example: [30, 45, 90] adds [60, 45, 0],
    /// sorts to [0,30,45,45,60,90] and yields [30,45,60,90]. Angles above 90 give negative
    /// complements, which are dropped.
    /// </summary>
    public IList<double> GetFittingAngles(Document document)
    {
        IList<double> SpecificFittingAngles = document.Settings.ElectricalSetting.GetSpecificFittingAngles();

        var angles = new List<double>();
        angles.AddRange(SpecificFittingAngles);
        angles.AddRange(SpecificFittingAngles.Select(e => 90 - e));
        angles.Sort();

        return angles.Distinct().Where(e => e > 0).ToList();
    }

    /// <summary>
    /// Holds a connector's id and coordinate system; Normal is that system's Z basis and Origin is
    /// its origin.
    /// </summary>
    public class ConnectorCoordinate
    {
        public ConnectorCoordinate(Connector connector)
        {
            Id = connector.Id;
            CoordinateSystem = connector.CoordinateSystem;
        }
        public XYZ Normal => CoordinateSystem.BasisZ;
        public XYZ Origin => CoordinateSystem.Origin;
        public Transform CoordinateSystem { get; }
        public int Id { get; }
    }

    /// <summary>
    /// Flattens the probe conduits' connectors into one list. Each fitting connector must be
    /// connected, must coincide within tolerance with a connected probe connector, and its Z basis
    /// must be opposite to that connector's. Matching is by position only, and an empty connector
    /// set passes.
    /// </summary>
    bool IsConnectorsCoordinateSystemConnected(IEnumerable<Connector> connectors, params IEnumerable<Connector>[] connectorsTest)
    {
        var connectorsTestList = new List<Connector>();
        foreach (var item in connectorsTest)
        {
            connectorsTestList.AddRange(item);
        }

        foreach (var connector in connectors)
        {
            if (!connector.IsConnected)
                return false;

            var otherConnector = connectorsTestList.FirstOrDefault(e => e.IsConnected && e.Origin.IsAlmostEqualTo(connector.Origin));

            if (otherConnector == null)
            {
                return false;
            }

            var normal = connector.CoordinateSystem.BasisZ;
            var normalOpposite = otherConnector.CoordinateSystem.BasisZ;
            if (!normal.IsAlmostEqualTo(-normalOpposite))
                return false;
        }

        return true;
    }

    IEnumerable<Connector> GetConnectors(MEPModel model, Func<Connector, bool> predicate)
    {
        return GetConnectors(model.ConnectorManager, predicate);
    }

    IEnumerable<Connector> GetConnectors(MEPCurve curve, Func<Connector, bool> predicate)
    {
        return GetConnectors(curve.ConnectorManager, predicate);
    }

    IEnumerable<Connector> GetConduitConnectors(MEPModel curve)
    {
        return GetConnectors(curve.ConnectorManager, IsDomainCableTrayConduit);
    }

    IEnumerable<Connector> GetConduitConnectors(MEPCurve curve)
    {
        return GetConnectors(curve.ConnectorManager, IsDomainCableTrayConduit);
    }

    bool IsDomainCableTrayConduit(Connector connector)
    {
        var domain = Domain.DomainCableTrayConduit;
        return connector.Domain == domain;
    }

    /// <summary>
    /// Returns a lazy filter, so the connector manager is queried again each time the result is
    /// enumerated.
    /// </summary>
    IEnumerable<Connector> GetConnectors(ConnectorManager connectorManager, Func<Connector, bool> predicate)
    {
        return connectorManager.Connectors.OfType<Connector>().Where(predicate);
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

namespace jalviNo
{
    /// <summary>
    /// EasyConduit: connects the open conduit connectors of the selected elements with new conduits and fittings.
    /// </summary>
    public class EasyConduit
    {
        private readonly UIApplication uiapp;

        public EasyConduit(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        /// <summary>
        /// Connects the selected elements, the nearest open round conduit connectors first, each element once with
        /// each group of the others, with conduits of the type and diameter (elbows where the run turns).
        /// </summary>
        public void AutoConnectWithConduitTypeId(ElementId conduitTypeId, double diameter)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var document = uidoc.Document;

            if (!Conduit.IsValidConduitType(document, conduitTypeId)) return;

            var elements = uidoc.Selection.GetElementIds()
                .Select(id => document.GetElement(id))
                .Where(e => e != null)
                .ToList();

            var connectors = elements.Select(e => e.GetConnectorCableTrayConduitRoundIsConnected(false).ToList()).ToList();
            var pairs = new List<(Connector A, Connector B)>();
            for (int i = 0; i < elements.Count; i++)
                for (int j = i + 1; j < elements.Count; j++)
                    foreach (var connectorA in connectors[i])
                        foreach (var connectorB in connectors[j])
                            pairs.Add((connectorA, connectorB));

            if (!pairs.Any()) return;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("EasyConduit");

                var group = elements.ToDictionary(e => e.Id, e => e.Id);
                ElementId Group(ElementId id) => group[id] == id ? id : Group(group[id]);
                var used = new HashSet<Connector>();

                foreach (var (connectorA, connectorB) in pairs.OrderBy(p => p.A.Origin.DistanceTo(p.B.Origin)))
                {
                    if (used.Contains(connectorA) || used.Contains(connectorB)) continue;
                    var groupA = Group(connectorA.Owner.Id);
                    var groupB = Group(connectorB.Owner.Id);
                    if (groupA == groupB) continue;

                    if (!Connect(document, conduitTypeId, diameter, connectorA, connectorB)) continue;

                    group[groupB] = groupA;
                    used.Add(connectorA);
                    used.Add(connectorB);
                }

                transaction.CommitIgnoreFailure();
            }
        }

        private bool Connect(Document document, ElementId conduitTypeId, double diameter, Connector connectorA, Connector connectorB)
        {
            var levelId = GetLevelId(document, connectorA.Owner);
            var points = Route(connectorA.CoordinateSystem, connectorB.CoordinateSystem);
            if (points == null) return false;

            var conduits = new List<Conduit>();
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var conduit = Conduit.Create(document, conduitTypeId, points[i], points[i + 1], levelId);
                if (diameter > 0)
                    conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).Set(diameter);
                conduits.Add(conduit);
            }

            conduits.First().ConnectTo(connectorA);
            conduits.Last().ConnectTo(connectorB);
            conduits.Aggregate((conduit1, conduit2) => conduit1.Trim(conduit2));
            return true;
        }

        /// <summary>
        /// The points of the run: it leaves A along A's direction and enters B against B's. Straight when the connectors
        /// face each other in line, an L when the two directions meet ahead of both, a Z (or a U when both point the same
        /// way) when they are side by side; null when the directions give no such run (or the connectors touch).
        /// </summary>
        private static IList<XYZ> Route(Transform connectorA, Transform connectorB)
        {
            var pointA = connectorA.Origin;
            var pointB = connectorB.Origin;
            var directionA = connectorA.BasisZ;
            var directionB = connectorB.BasisZ;

            var delta = pointB - pointA;
            var ahead = delta.DotProduct(directionA);
            var aheadB = -delta.DotProduct(directionB);
            var cos = directionA.DotProduct(directionB);

            // The legs out of A and into B; a Z or U crosses between them square to both directions.
            double legA, legB;
            if (directionB.IsAlmostEqualTo(-directionA))
                legA = legB = ahead / 2;
            else if (directionB.IsAlmostEqualTo(directionA))
            {
                legA = System.Math.Max(ahead, 0) + (delta - directionA * ahead).GetLength() / 2;
                legB = legA - ahead;
            }
            else
            {
                legA = (ahead + cos * aheadB) / (1 - cos * cos);
                legB = (aheadB + cos * ahead) / (1 - cos * cos);
            }
            if (legA < UtilDouble.Tolerance || legB < UtilDouble.Tolerance) return null;

            var points = new List<XYZ> { pointA };
            if (!delta.CrossProduct(directionA).IsZeroLength())
            {
                points.Add(pointA + directionA * legA);
                if (!points.Last().IsAlmostEqualTo(pointB + directionB * legB))
                    points.Add(pointB + directionB * legB);
            }
            points.Add(pointB);
            return points;
        }

        private static ElementId GetLevelId(Document document, Element element)
        {
            if (element.LevelId != ElementId.InvalidElementId)
                return element.LevelId;

            return new FilteredElementCollector(document)
                .OfClass(typeof(Level))
                .FirstElementId();
        }
    }
}

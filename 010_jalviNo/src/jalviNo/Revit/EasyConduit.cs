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

            var pairs = new List<(Connector A, Connector B)>();
            for (int i = 0; i < elements.Count; i++)
                for (int j = i + 1; j < elements.Count; j++)
                    foreach (var connectorA in elements[i].GetConnectorCableTrayConduitRoundIsConnected(false))
                        foreach (var connectorB in elements[j].GetConnectorCableTrayConduitRoundIsConnected(false))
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

                    Connect(document, conduitTypeId, diameter, connectorA, connectorB);

                    group[groupB] = groupA;
                    used.Add(connectorA);
                    used.Add(connectorB);
                }

                transaction.CommitIgnoreFailure();
            }
        }

        private void Connect(Document document, ElementId conduitTypeId, double diameter, Connector connectorA, Connector connectorB)
        {
            var levelId = GetLevelId(document, connectorA.Owner);
            var points = Route(connectorA.CoordinateSystem, connectorB.CoordinateSystem);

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
        }

        /// <summary>
        /// The points of the run: straight when the other connector lies ahead on the line, an L when it lies to the
        /// side, a Z when the connectors face each other side by side.
        /// </summary>
        private static IList<XYZ> Route(Transform connectorA, Transform connectorB)
        {
            var pointA = connectorA.Origin;
            var pointB = connectorB.Origin;
            var directionA = connectorA.BasisZ;
            var directionB = connectorB.BasisZ;

            var delta = pointB - pointA;
            var ahead = delta.DotProduct(directionA);

            var points = new List<XYZ> { pointA };
            if (ahead > UtilDouble.Tolerance && !(delta - directionA * ahead).IsZeroLength())
            {
                if (directionB.IsAlmostEqualTo(-directionA))
                {
                    points.Add(pointA + directionA * (ahead / 2));
                    points.Add(pointB + directionB * (ahead / 2));
                }
                else
                {
                    points.Add(pointA + directionA * ahead);
                }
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

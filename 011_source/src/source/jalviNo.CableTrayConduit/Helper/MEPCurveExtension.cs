/*
 * Connector helpers that pair a connector with the first matching free connector, disconnect it
 * from everything it is joined to, and collect connectors from family instances, MEP systems and
 * MEP curves. ConnectFirstCompatible decides compatibility itself and lets the caller choose how
 * the pair is joined, with ConnectTo as the default. The collection methods return empty sequences
 * rather than null for null or unsupported input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.DB;

namespace CableTrayConduit
{
    internal static class ConnectorExtensions
    {
        /// <summary>
        /// A target qualifies when it is free, is not the connector itself, has the same shape and
        /// origin, and has a Z axis that differs from the connector's; targets are tried in order,
        /// and the first that qualifies ends the search with true.
        /// </summary>
        public static bool ConnectFirstCompatible(this Connector connector, Action<Connector, Connector> whenConnected, params IEnumerable<Connector> targets)
        {
            if (connector.IsConnected) return false;

            foreach (var target in targets)
            {
                if (target.IsConnected) continue;
                if (target == connector) continue;

                if (target.Shape != connector.Shape) continue;
                if (!target.Origin.IsAlmostEqualTo(connector.Origin)) continue;
                // Identical BasisZ vectors mean the two connectors point the same way, so such a
                // pair is skipped.
                if ((target.CoordinateSystem.BasisZ - connector.CoordinateSystem.BasisZ).IsZeroLength()) continue;

                try
                {
                    if (connector.IsConnectedTo(target) == false)
                        whenConnected?.Invoke(connector, target);
                    return true;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                }
            }
            return false;
        }

        public static bool ConnectFirstCompatible(this Connector connector, params IEnumerable<Connector> targets)
        {
            return connector.ConnectFirstCompatible((l, m) => l.ConnectTo(m), targets);
        }

        public static bool DisconnectConnected(this Connector connector)
        {
            if (connector.IsConnected == false) return false;

            // ToList takes a snapshot so disconnecting does not change the sequence being
            // enumerated; failures on single refs are ignored and the result is still true.
            foreach (var refConnector in connector.AllRefs.OfType<Connector>().Where(IsConnectedTo).ToList())
            {
                try
                {
                    connector.DisconnectFrom(refConnector);
                }
                catch { }
            }
            return true;

            bool IsConnectedTo(Connector target)
            {
                return target.IsConnectedTo(connector);
            }
        }

        public static IEnumerable<Connector> GetConnectors(this Element element)
        {
            if (element is null) return Enumerable.Empty<Connector>();

            // A family instance without an MEPModel yields no connectors.
            if (element is FamilyInstance familyInstance)
            {
                var mepModel = familyInstance.MEPModel;
                if (mepModel is not null)
                    return GetConnectors(mepModel.ConnectorManager);
            }
            else if (element is MEPSystem mepSystem)
            {
                return GetConnectors(mepSystem.ConnectorManager);
            }
            else if (element is MEPCurve mepCurve)
            {
                return GetConnectors(mepCurve.ConnectorManager);
            }

            return Enumerable.Empty<Connector>();
        }

        /// <summary>
        /// Returns the instance's own connectors followed by those of each of its subcomponents, as
        /// a materialized list.
        /// </summary>
        public static IEnumerable<Connector> GetConnectors(this FamilyInstance familyInstance, bool includeSubItems)
        {
            if (familyInstance is null) return Enumerable.Empty<Connector>();

            var connectors = familyInstance.GetConnectors().ToList();
            foreach (var subComponent in familyInstance.GetSubComponentIds().ToElements(familyInstance.Document))
            {
                connectors.AddRange(subComponent.GetConnectors());
            }

            return connectors;
        }

        public static IEnumerable<Connector> GetConnectors(this ConnectorManager connectors)
        {
            if (connectors is null) return Enumerable.Empty<Connector>();

            // Lazily filters the ConnectorSet down to Connector objects.
            return connectors.Connectors.OfType<Connector>();
        }
    }
}

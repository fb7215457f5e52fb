/*
 * Extension methods that locate, join and merge conduits in a Revit document. Center and Direction
 * read the conduit's LocationCurve end points. ConnectTo joins a conduit to a foreign connector at
 * a coincident end, and hands off to Fitting when that connector belongs to another conduit.
 * Fitting tries an elbow, then a transition, then a bare connection at the first shared free end.
 * Trim merges two collinear conduits of the same type and diameter by deleting one and stretching
 * the other, and falls back to Fitting when they cannot merge. None of these methods opens a
 * transaction, so callers must already have one running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using jalviNo.Extensions;

namespace jalviNo
{
    internal static class UtilConduit
    {
        /// <summary>
        /// Returns the midpoint of the two end points; for example, (0,0,0) and (4,2,0) give
        /// (2,1,0). A conduit without a LocationCurve yields XYZ.Zero, which a caller cannot tell
        /// apart from a real midpoint at the origin.
        /// </summary>
        public static XYZ Center(this Conduit conduit)
        {
            if (conduit.Location is LocationCurve locationCurve)
            {
                return (locationCurve.Curve.GetEndPoint(0) + locationCurve.Curve.GetEndPoint(1)) / 2;
            }
            return XYZ.Zero;
        }

        /// <summary>
        /// Returns false for null input, for a connector owned by this same conduit, or when no end
        /// matches. When the connector belongs to another conduit, the result comes from Fitting.
        /// Otherwise it returns true as soon as a matching end is found, because every later
        /// failure is caught.
        /// </summary>
        public static bool ConnectTo(this Conduit conduit, Connector connector)
        {
            if (conduit is null) return false;
            if (connector is null) return false;
            if (connector.Owner.Id.Equals(conduit.Id)) return false;

            if (connector.Owner is Conduit conduitConnected)
            {
                return conduit.Fitting(conduitConnected);
            }

            ConnectorSet connectors = conduit.ConnectorManager.Connectors;
            foreach (Connector item in connectors)
            {
                // A match needs both ends to be free, so an end that is already joined is never
                // reused.
                if (item.Origin.IsAlmostEqualTo(connector.Origin) && !item.IsConnected && !connector.IsConnected)
                {
                    try
                    {
                        bool worked = false;
                        item.ConnectTo(connector);
                        try
                        {
                            var diameter = conduit.Diameter;
                            // After connecting, the foreign connector is resized to the conduit's
                            // diameter. It first tries the family parameters behind diameter and
                            // radius, and only if neither reports success does it set the
                            // connector radius directly. For example, Diameter 0.1 writes 0.1 as
                            // the diameter and 0.05 as the radius.
                            worked |= UtilConnector.SetParameter(connector, BuiltInParameter.CONNECTOR_DIAMETER, diameter);
                            worked |= UtilConnector.SetParameter(connector, BuiltInParameter.CONNECTOR_RADIUS, diameter / 2);

                            if(!worked)
                            {
                                connector.SetRadius(diameter / 2);
                                worked = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            AppLogger.Debug(ex.Message);
                        }

                        try
                        {
                            // worked is still false only when an exception cut the sizing short
                            // before any step succeeded. Only in that case is a transition fitting
                            // tried, and its failure is ignored.
                            if (!worked)
                                conduit.Document.Create.NewTransitionFitting(item, connector);
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans every pair of end connectors for the first pair at the same point with both ends
        /// free. Each fallback runs only if the previous call threw. Returns false for null input,
        /// the same conduit passed twice, or no shared free end.
        /// </summary>
        public static bool Fitting(this Conduit conduit1, Conduit conduit2)
        {
            if (conduit1 is null) return false;
            if (conduit2 is null) return false;
            if (conduit1.Id.Equals(conduit2.Id)) return false;

            ConnectorSet connectors1 = conduit1.ConnectorManager.Connectors;
            ConnectorSet connectors2 = conduit2.ConnectorManager.Connectors;

            foreach (Connector item in connectors1)
            {
                foreach (Connector item2 in connectors2)
                {
                    if (item.Origin.IsAlmostEqualTo(item2.Origin) && !item.IsConnected && !item2.IsConnected)
                    {
                        try
                        {
                            conduit1.Document.Create.NewElbowFitting(item, item2);
                        }
                        catch
                        {
                            try
                            {
                                conduit1.Document.Create.NewTransitionFitting(item, item2);
                            }
                            catch
                            {
                                item.ConnectTo(item2);
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the merged conduit, or conduit2 after joining the two with Fitting when they
        /// cannot merge. A null argument returns the other conduit unchanged.
        /// </summary>
        public static Conduit Trim(this Conduit conduit1, Conduit conduit2)
        {
            if (conduit1 == null)
                return conduit2;
            if (conduit2 == null)
                return conduit1;

            if (!conduit1.Trim(conduit2, out Conduit conduit))
            {
                conduit1.Fitting(conduit2);
            }

            return conduit;
        }

        private static bool Trim(this Conduit conduit1, Conduit conduit2, out Conduit conduit)
        {
            conduit = conduit2;
            XYZ d1 = conduit1.Direction();
            XYZ d2 = conduit2.Direction();
            // Parallel test: |d1·d2| is 1 for parallel or opposite directions. For example,
            // (1,0,0)·(-1,0,0) = -1, and |-1| - 1 = 0. Any angle leaves a nonzero remainder, and
            // the merge is refused.
            if (!UtilDouble.IsAlmostZero(Math.Abs(d1.DotProduct(d2)) - 1))
            {
                return false;
            }

            // The diameters are compared exactly, with no tolerance.
            if (!conduit1.Diameter.Equals(conduit2.Diameter))
            {
                return false;
            }

            if (!conduit1.GetTypeId().Equals(conduit2.GetTypeId()))
            {
                return false;
            }

            LocationCurve locationConduit = conduit1.Location as LocationCurve;
            LocationCurve locationConduit2 = conduit2.Location as LocationCurve;

            // Tessellating a straight line yields its two end points. Every point found on both
            // curves is removed from the combined list, so segments that touch end to end leave
            // only their outer ends. For example, (0,0,0)-(5,0,0) and (5,0,0)-(8,0,0) drop both
            // copies of (5,0,0) and keep (0,0,0) and (8,0,0).
            var locations = new List<XYZ>();
            locations.AddRange(locationConduit.Curve.Tessellate());
            locations.AddRange(locationConduit2.Curve.Tessellate());

            foreach (var item in locationConduit.Curve.Tessellate())
            {
                foreach (var item2 in locationConduit2.Curve.Tessellate())
                {
                    if (item.IsAlmostEqualTo(item2))
                    {
                        locations = locations.Where(a => !a.IsAlmostEqualTo(item)).ToList();
                    }
                }
            }

            // Any other count means the conduits do not simply abut, and nothing is changed.
            // Identical lines leave 0 points, while a gap or an overlap leaves 4.
            if (locations.Count == 2)
            {
                Document document = conduit1.Document;

                // The conduit with the smaller id is kept, so the outcome does not depend on
                // argument order.
                if (conduit1.Id.GetValue() > conduit2.Id.GetValue())
                {
                    var temp = conduit1;
                    conduit1 = conduit2; conduit2 = temp;
                }

                // Connected != Connect
                var connectedElements = UtilConnector.GetConnectorElementsConnected(conduit2);
                // The connected elements are captured before deletion, because the deleted
                // conduit's connectors cannot be read afterwards.
                document.Delete(conduit2.Id);

                LocationCurve locationConduit1 = conduit1.Location as LocationCurve;
                XYZ p1 = locations[0];
                XYZ p2 = locations[1];
                // Keeps the kept conduit's direction by swapping the outer points only when
                // neither the start nor the end matches its slot. For example, a kept conduit
                // (8,0,0)-(5,0,0) with outer points [(0,0,0),(8,0,0)] swaps and becomes
                // (8,0,0)-(0,0,0).
                if (!locationConduit1.Curve.GetEndPoint(0).IsAlmostEqualTo(p1) && !locationConduit1.Curve.GetEndPoint(1).IsAlmostEqualTo(p2))
                {
                    p1 = locations[1];
                    p2 = locations[0];
                }

                var line = Line.CreateBound(p1, p2);
                // Assigning the curve stretches the kept conduit in place, which keeps its id and
                // type.
                locationConduit1.Curve = line;

                // Each element that was joined to the deleted conduit is reattached to the
                // stretched conduit's end at the same point, and failures are ignored.
                foreach (var item in connectedElements.Where(e => !e.Id.Equals(conduit1.Id)))
                {
                    foreach (Connector item2 in item.GetConnectorSet())
                    {
                        foreach (Connector item3 in conduit1.GetConnectorSet())
                        {
                            if (item3.Origin.IsAlmostEqualTo(item2.Origin))
                            {
                                try
                                {
                                    item2.ConnectTo(item3);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                conduit = conduit1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the unit vector from start to end. Without a LocationCurve it returns XYZ.Zero,
        /// and then Trim's parallel test gives |0| - 1 = -1 and refuses the merge.
        /// </summary>
        public static XYZ Direction(this Conduit conduit)
        {
            if (conduit.Location is LocationCurve location)
            {
                var curve = location.Curve;
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);
                return (p2 - p1).Normalize();
            }
            return XYZ.Zero;
        }
    }
}

/*
 * Extension methods that find the connectors of a Revit MEP element, find the elements joined to
 * it through them, and read or write the family parameters tied to a connector. Most lookups start
 * from GetConnectorSet or GetConnectors. These reach the ConnectorManager of a family instance's
 * MEP model, an MEP system or an MEP curve, and give null or an empty sequence for other elements.
 * Connectors are then filtered by domain, shape, connected state or type through the private
 * predicates at the end. AllElementRefs turns a connector's references into their owning elements,
 * and the SetParameter overloads build on GetAssociatedParameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo
{
    /// <summary>
    /// Util Connector
    /// </summary>
    internal static class UtilConnector
    {
        /// <summary>
        /// Collects the elements at the far end of each connected cable tray or conduit connector,
        /// leaving out master surface connectors. References owned by the element itself are
        /// skipped. An element reached through several references is added once per reference, so
        /// the list can hold the same element more than once.
        /// </summary>
        public static List<Element> GetConnectorElementsConnected(this Element element)
        {
            List<Element> result = new List<Element>();

            var connectorSet = element.GetConnectorSet();

            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.IsConnectedCableTrayConduit())
                    {
                        foreach (Connector item in connector.AllRefs)
                        {
                            var elementConnect = item.Owner;

                            if (elementConnect.Id == element.Id)
                                continue;

                            result.Add(elementConnect);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Works like GetConnectorElementsConnected, but a connector qualifies through
        /// IsConnectedElectrical. That means a connected cable tray or conduit connector, or any
        /// electrical or undefined-domain connector whether or not it is connected.
        /// </summary>
        public static List<Element> GetConnectorElectricalConnectedElements(this Element element)
        {
            List<Element> result = new List<Element>();

            var connectorSet = element.GetConnectorSet();

            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.IsConnectedElectrical())
                    {
                        result.AddRange(connector.AllElementRefs());
                    }
                }
            }
            return result;
        }

        public static List<Element> GetConnectorElectricalElements(this Element element)
        {
            return element.GetConnectorElements(Domain.DomainElectrical);
        }

        /// <summary>
        /// Gathers neighbours through connectors of the undefined domain, which IsElectrical also
        /// counts as electrical.
        /// </summary>
        public static List<Element> GetConnectorSwitchElements(this Element element)
        {
            return element.GetConnectorElements(Domain.DomainUndefined);
        }

        /// <summary>
        /// Unlike the methods above, a connector only has to match the domain; its connected state
        /// and type are not checked. The result is every other element referenced by any matching
        /// connector, with possible repeats.
        /// </summary>
        public static List<Element> GetConnectorElements(this Element element, Domain domain = Domain.DomainElectrical)
        {
            List<Element> result = new List<Element>();

            var connectorSet = element.GetConnectorSet();

            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        result.AddRange(connector.AllElementRefs());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the element's own connectors in the given domain, connected or not;
        /// HasConnectorElectricalWithApparetLoad relies on the electrical default.
        /// </summary>
        public static List<Connector> GetConnectorSelect(this Element element, Domain domain = Domain.DomainElectrical)
        {
            List<Connector> result = new List<Connector>();
            var connectorSet = element.GetConnectorSet();

            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        result.Add(connector);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns connected, round, non-master-surface cable tray or conduit connectors, the same
        /// set as GetConnectorCableTrayConduitRoundIsConnected with isConnected true.
        /// </summary>
        public static List<Connector> GetConnectorRoundConnected(this Element element)
        {
            return element.GetConnectors()
                .Where(conn => conn.IsConnectedCableTrayConduit() && conn.Shape == ConnectorProfileType.Round).ToList();
        }

        public static List<Connector> GetConnectorCableTrayConduitRound(this Element element)
        {
            return element.GetConnectors()
                .Where(c => c.IsConnectorCableTrayConduit())
                .Where(c => c.Shape == ConnectorProfileType.Round)
                .ToList();
        }

        /// <summary>
        /// Filters the round cable tray or conduit connectors by connected state; pass false to get
        /// only the unconnected ones.
        /// </summary>
        public static List<Connector> GetConnectorCableTrayConduitRoundIsConnected(this Element element, bool isConnected)
        {
            return element.GetConnectorCableTrayConduitRound()
                .Where(c => c.IsConnected == isConnected).ToList();
        }

        /// <summary>
        /// Returns the connectors that pass IsConnectedElectrical. Unconnected electrical or
        /// undefined-domain connectors are included, while unconnected cable tray or conduit ones
        /// are not.
        /// </summary>
        public static List<Connector> GetConnectorElectricalConnected(this Element element)
        {
            List<Connector> result = new List<Connector>();

            var connectorSet = element.GetConnectorSet();

            if (connectorSet != null)
            {
                foreach (Connector conn in connectorSet)
                {
                    if (conn.IsConnectedElectrical())
                    {
                        result.Add(conn);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lazy connector sequence used by the LINQ filters. A family instance without an MEP model
        /// gets the empty result, because the else-if chain skips the other type tests for it;
        /// elements of any other type also give an empty sequence.
        /// </summary>
        public static IEnumerable<Connector> GetConnectors(this Element? element)
        {
            if (element is null)
                return Enumerable.Empty<Connector>();
            if (element is FamilyInstance familyInstance)
            {
                if (familyInstance.MEPModel != null)
                    return familyInstance.MEPModel.ConnectorManager.GetConnectors();
            }
            else if (element is MEPSystem mepSystem)
                return mepSystem.ConnectorManager.GetConnectors();
            else if (element is MEPCurve mepCurve)
                return mepCurve.ConnectorManager.GetConnectors();

            return Enumerable.Empty<Connector>();
        }

        /// <summary>
        /// Connectors is a non-generic ConnectorSet, so OfType turns it into a typed sequence; a
        /// null manager gives an empty sequence.
        /// </summary>
        public static IEnumerable<Connector> GetConnectors(this ConnectorManager? connectorManager)
        {
            if (connectorManager is null)
                return Enumerable.Empty<Connector>();
            return connectorManager.Connectors.OfType<Connector>();
        }

        /// <summary>
        /// Uses the same type dispatch as GetConnectors but returns the ConnectorSet itself. Any
        /// exception while reading a manager is caught and reported as null, the same as an element
        /// without connectors, so callers need only the null check.
        /// </summary>
        public static ConnectorSet? GetConnectorSet(this Element element)
        {
            if (element is null) return null;
            try
            {
                if (element is FamilyInstance familyInstance)
                {
                    if (familyInstance.MEPModel != null)
                        return familyInstance.MEPModel.ConnectorManager.Connectors;
                }

                if (element is MEPSystem mepSystem)
                    return mepSystem.ConnectorManager.Connectors;

                if (element is MEPCurve mepCurve)
                    return mepCurve.ConnectorManager.Connectors;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Maps each reference of the connector to its owning element, skipping references owned by
        /// the connector's own element. Example: a conduit end joined to one fitting gives
        /// [fitting], and a reference back to the conduit itself is dropped.
        /// </summary>
        public static List<Element> AllElementRefs(this Connector connector)
        {
            List<Element> result = new List<Element>();

            Element element = connector.Owner;

            foreach (Connector item in connector.AllRefs)
            {
                var elementConnect = item.Owner;

                if (elementConnect.Id == element.Id)
                    continue;

                result.Add(elementConnect);
            }

            return result;
        }

        public static Element? GetElementConnected(this Connector connector)
        {
            return GetElementConnected(connector, out _);
        }

        /// <summary>
        /// Returns the owner of the first referenced connector that IsConnectedTo reports as
        /// joined, and hands that connector back through elementConnector. An unconnected
        /// connector, or one whose references all fail the test, gives null for both.
        /// </summary>
        public static Element? GetElementConnected(this Connector connector, out Connector? elementConnector)
        {
            elementConnector = null;
            if (connector.IsConnected)
            {
                foreach (var elementConnect in connector.AllRefs.OfType<Connector>())
                {
                    if (connector.IsConnectedTo(elementConnect) == true)
                    {
                        elementConnector = elementConnect;
                        return elementConnect.Owner;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get associate MEP parameter
        /// </summary>
        /// <param name="connector">Connector</param>
        /// <param name="connectorParameter">MEP Parameter</param>
        /// <returns>Associate MEP parameter</returns>
        public static Parameter? GetAssociatedParameter(this Connector connector, BuiltInParameter connectorParameter)
        {
            // Checks to determine if the input Parameter is associated to a family parameter
            if(connector.GetMEPConnectorInfo() is not MEPFamilyConnectorInfo mepFamilyConnectorInfo)
                return null;
            
            // The connector parameter is looked up by the element id form of the built-in
            // parameter; InvalidElementId means no family parameter is associated with it.
            ElementId associatedElementId = mepFamilyConnectorInfo.GetAssociateFamilyParameterId(new ElementId(connectorParameter));

            if (associatedElementId == ElementId.InvalidElementId)
                return null;

            Element element = connector.Owner;
            // The association points to a ParameterElement in the owner's document. Its definition
            // is what get_Parameter needs to find the value on the owning element rather than on
            // the connector.
            if (element.Document.GetElement(associatedElementId) is not ParameterElement familyParameter)
                return null;
            var definition = familyParameter.GetDefinition();
            return element.get_Parameter(definition);
        }

        public static bool SetParameter(this Connector connector, BuiltInParameter builtInParameter, double value)
        {
            var parameter = connector.GetAssociatedParameter(builtInParameter);
            if (parameter == null)
                return false;
            // A read-only parameter gives false without Set being tried.
            return !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool SetParameter(this Connector connector, BuiltInParameter builtInParameter, int value)
        {
            var parameter = connector.GetAssociatedParameter(builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool SetParameter(this Connector connector, BuiltInParameter builtInParameter, string value)
        {
            var parameter = connector.GetAssociatedParameter(builtInParameter);
            // This overload has no read-only test, so a found parameter's result comes straight
            // from Set.
            return (parameter != null) && parameter.Set(value);
        }

        /// <summary>
        /// True when at least one electrical-domain connector carries a family connector value for
        /// apparent load above zero. Connectors without family connector info, or whose value is
        /// not a double, are passed over; an element with no electrical connectors gives false.
        /// </summary>
        public static bool HasConnectorElectricalWithApparetLoad(this Element element)
        {
            var connectorList = element.GetConnectorSelect();
            if (connectorList.Any())
            {
                foreach (var item in connectorList)
                {
                    if (item.GetMEPConnectorInfo() is MEPFamilyConnectorInfo info)
                    {
                        ElementId parameterId = new ElementId(BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
                        if (info.GetConnectorParameterValue(parameterId) is DoubleParameterValue doubleParameterValue)
                        {
                            if (doubleParameterValue.Value > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cable tray or conduit connectors count only when connected; electrical or
        /// undefined-domain connectors count in any state.
        /// </summary>
        private static bool IsConnectedElectrical(this Connector connector)
        {
            return connector.IsConnectedCableTrayConduit() || connector.IsElectrical();
        }

        /// <summary>
        /// Master surface connectors are excluded even when they are in the cable tray and conduit
        /// domain.
        /// </summary>
        private static bool IsConnectorCableTrayConduit(this Connector connector)
        {
            return connector.Domain == Domain.DomainCableTrayConduit && !(connector.IsConnectorTypeIsMasterSurface());
        }

        private static bool IsConnectedCableTrayConduit(this Connector connector)
        {
            return connector.IsConnectorCableTrayConduit() && connector.IsConnected;
        }

        internal static bool IsConnectorTypeIsMasterSurface(this Connector connector)
        {
            return connector.ConnectorType == ConnectorType.MasterSurface;
        }

        private static bool IsElectrical(this Connector connector)
        {
            return connector.Domain == Domain.DomainElectrical || connector.Domain == Domain.DomainUndefined;
        }
    }
}

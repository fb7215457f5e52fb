/*
 * Walks the connectors of Revit MEP elements. GetConnectorSet is the single entry point that
 * resolves a connector set from a family instance, a system or an MEP curve. Each query loops over
 * that set and keeps connectors that pass a predicate on domain, connection state or shape. It
 * then returns those connectors, or maps them through GetOtherOwners to the elements on the far
 * side, optionally paired with a position as ElementXYZ. A second group reads and writes family
 * connector parameters through MEPFamilyConnectorInfo, returning null or false at the first
 * missing link. An element without connectors yields empty lists.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace App.ConnectorTools
{
    internal static class ConnectorExtensions
    {
        /// <summary>
        /// Built from a raw integer id. HasPositiveConnectorValue reads this parameter's double
        /// value from each electrical connector.
        /// </summary>
        private const BuiltInParameter ElectricalConnectorValueParameter = (BuiltInParameter)(-1140004);

        /// <summary>
        /// Collects owners across connected, non-logical cable tray/conduit connectors, so open
        /// ends add nothing. Results are not deduplicated, so a neighbour joined at two connectors
        /// appears twice.
        /// </summary>
        public static List<Element> GetConnectedElements(this Element element)
        {
            var list = new List<Element>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsConduitConnector(connector))
                    {
                        list.AddRange(GetOtherOwners(connector));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Wider than GetConnectedElements: electrical and undefined-domain connectors count
        /// whether or not they are connected, while conduit connectors still must be connected.
        /// </summary>
        public static List<Element> GetRelatedElements(this Element element)
        {
            var list = new List<Element>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsRelatedConnector(connector))
                    {
                        list.AddRange(GetOtherOwners(connector));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Neighbours reached through electrical-domain connectors only.
        /// </summary>
        public static List<Element> GetPipingNeighbors(this Element element)
        {
            return GetConnectedElementsInDomain(element, Domain.DomainElectrical);
        }

        /// <summary>
        /// Neighbours reached through undefined-domain connectors only.
        /// </summary>
        public static List<Element> GetHvacNeighbors(this Element element)
        {
            return GetConnectedElementsInDomain(element, Domain.DomainUndefined);
        }

        /// <summary>
        /// Filters on domain equality alone, with no check of connection state or logical type.
        /// </summary>
        public static List<Element> GetConnectedElementsInDomain(this Element element, Domain domain = Domain.DomainElectrical)
        {
            var list = new List<Element>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        list.AddRange(GetOtherOwners(connector));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Uses the same connector selection as GetRelatedElements, and pairs each neighbour with a
        /// position.
        /// </summary>
        public static List<ElementXYZ> GetRelatedLocations(this Element element)
        {
            var list = new List<ElementXYZ>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsRelatedConnector(connector))
                    {
                        // GetOrigin receives this element's connector, so the position is the
                        // origin on this side of the joint. Only when reading that origin throws
                        // is the neighbour's center point used instead.
                        list.AddRange(GetOtherOwners(connector).Select(e => new ElementXYZ(e, GetOrigin(connector, e))));
                    }
                }
            }
            return list;
        }

        public static List<ElementXYZ> GetConnectedLocations(this Element element)
        {
            var list = new List<ElementXYZ>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsConduitConnector(connector))
                    {
                        list.AddRange(GetOtherOwners(connector).Select(e => new ElementXYZ(e, GetOrigin(connector, e))));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the connectors themselves rather than their neighbours, selected by domain only.
        /// </summary>
        public static List<Connector> GetConnectorsInDomain(this Element element, Domain domain = Domain.DomainElectrical)
        {
            var list = new List<Connector>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        list.Add(connector);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Only connected, non-logical conduit/cable tray connectors with a round profile qualify.
        /// </summary>
        public static List<Connector> GetRoundConnectors(this Element element)
        {
            var list = new List<Connector>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsConduitConnector(connector))
                    {
                        if (connector.Shape == ConnectorProfileType.Round)
                        {
                            list.Add(connector);
                        }
                    }
                }
            }
            return list;
        }

        public static List<Connector> GetRelatedConnectors(this Element element)
        {
            var list = new List<Connector>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (IsRelatedConnector(connector))
                    {
                        list.Add(connector);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Passing false selects non-logical conduit/cable tray connectors that are not connected,
        /// that is, the open ends.
        /// </summary>
        public static List<Connector> GetFilteredConnectors(this Element element)
        {
            return GetAllConnectors(element)
                .Where(connector => IsConduitConnector(connector, false))
                .ToList();
        }

        public static List<Connector> GetAllConnectors(this Element element)
        {
            var list = new List<Connector>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    list.Add(connector);
                }
            }
            return list;
        }

        /// <summary>
        /// The FamilyInstance check comes first. An instance without an MEPModel falls through the
        /// later type checks and ends at null. Any exception while reading a connector manager also
        /// yields null, so callers treat both cases as having no connectors.
        /// </summary>
        public static ConnectorSet GetConnectorSet(this Element element)
        {
            if (element == null)
                return null;

            try
            {
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel != null)
                {
                    return familyInstance.MEPModel.ConnectorManager?.Connectors;
                }

                if (element is MEPSystem system)
                {
                    return system.ConnectorManager?.Connectors;
                }

                if (element is MEPCurve curve)
                {
                    return curve.ConnectorManager?.Connectors;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// AllRefs lists the connectors joined to this one. References owned by this connector's
        /// own element are skipped, leaving only other elements, with duplicates kept.
        /// </summary>
        public static List<Element> GetOtherOwners(this Connector connector)
        {
            var list = new List<Element>();
            var owner = connector.Owner;
            foreach (Connector reference in connector.AllRefs)
            {
                var element = reference.Owner;
                if (element.Id != owner.Id)
                {
                    list.Add(element);
                }
            }
            return list;
        }

        /// <summary>
        /// Follows a chain of lookups. The connector info must be a family connector info, the
        /// built-in parameter must be associated with a family parameter, and that id must resolve
        /// to a ParameterElement. Its definition is then looked up on the connector's owner. A
        /// break at any step gives null.
        /// </summary>
        public static Parameter GetConnectorParameter(this Connector connector, BuiltInParameter builtInParameter)
        {
            if (!(connector.GetMEPConnectorInfo() is MEPFamilyConnectorInfo connectorInfo))
                return null;

            var parameterId = connectorInfo.GetAssociateFamilyParameterId(new ElementId(builtInParameter));
            if (parameterId == ElementId.InvalidElementId)
                return null;

            var owner = connector.Owner;
            if (!(owner.Document.GetElement(parameterId) is ParameterElement parameterElement))
                return null;

            var definition = parameterElement.GetDefinition();
            return owner.get_Parameter(definition);
        }

        /// <summary>
        /// Reads the value stored on the family connector itself rather than through an associated
        /// family parameter.
        /// </summary>
        public static ParameterValue GetConnectorParameterValue(this Connector connector, BuiltInParameter builtInParameter)
        {
            if (!(connector.GetMEPConnectorInfo() is MEPFamilyConnectorInfo connectorInfo))
                return null;

            return connectorInfo.GetConnectorParameterValue(new ElementId(builtInParameter));
        }

        public static IntegerParameterValue GetConnectorIntegerValue(this Connector connector, BuiltInParameter builtInParameter)
        {
            return GetConnectorParameterValue(connector, builtInParameter) as IntegerParameterValue;
        }

        /// <summary>
        /// When this returns false, value is left at 0.
        /// </summary>
        public static bool TryGetConnectorInteger(this Connector connector, BuiltInParameter builtInParameter, out int value)
        {
            value = 0;
            var integerValue = GetConnectorIntegerValue(connector, builtInParameter);
            if (integerValue != null)
            {
                value = integerValue.Value;
                return true;
            }
            return false;
        }

        public static DoubleParameterValue GetConnectorDoubleValue(this Connector connector, BuiltInParameter builtInParameter)
        {
            return GetConnectorParameterValue(connector, builtInParameter) as DoubleParameterValue;
        }

        /// <summary>
        /// Keeps the parameter only if looking up its definition name on the owner finds one with
        /// the same id, so the parameter can be reached by name.
        /// </summary>
        public static Parameter GetNamedConnectorParameter(this Connector connector, BuiltInParameter builtInParameter)
        {
            var parameter = GetConnectorParameter(connector, builtInParameter);
            if (parameter != null && parameter.Element.GetParameters(parameter.Definition.Name).Any(p => p.Id == parameter.Id))
            {
                return parameter;
            }
            return null;
        }

        /// <summary>
        /// Also requires the named parameter to be writable.
        /// </summary>
        public static Parameter GetEditableConnectorParameter(this Connector connector, BuiltInParameter builtInParameter)
        {
            var parameter = GetNamedConnectorParameter(connector, builtInParameter);
            if (parameter != null && !parameter.IsReadOnly)
            {
                return parameter;
            }
            return null;
        }

        /// <summary>
        /// The conditions short-circuit, so Set runs only on a found, writable parameter, and Set's
        /// own result is returned. Set changes the model, so callers need an open transaction.
        /// </summary>
        public static bool TrySetConnectorDouble(this Connector connector, BuiltInParameter builtInParameter, double value)
        {
            var parameter = GetConnectorParameter(connector, builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool TrySetConnectorInteger(this Connector connector, BuiltInParameter builtInParameter, int value)
        {
            var parameter = GetConnectorParameter(connector, builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        /// <summary>
        /// Returns Set's result once the parameter is found, or false when the lookup chain yields
        /// null.
        /// </summary>
        public static bool TrySetConnectorString(this Connector connector, BuiltInParameter builtInParameter, string value)
        {
            var parameter = GetConnectorParameter(connector, builtInParameter);
            return parameter != null && parameter.Set(value);
        }

        /// <summary>
        /// Returns true at the first electrical connector whose value is a double strictly above
        /// zero. A zero, negative, missing or non-double value does not count, and an element with
        /// no electrical connectors gives false.
        /// </summary>
        public static bool HasPositiveConnectorValue(this Element element)
        {
            var connectors = GetConnectorsInDomain(element, Domain.DomainElectrical);
            if (connectors.Any())
            {
                foreach (Connector connector in connectors)
                {
                    if (connector.GetMEPConnectorInfo() is MEPFamilyConnectorInfo connectorInfo)
                    {
                        var parameterId = new ElementId(ElectricalConnectorValueParameter);
                        if (connectorInfo.GetConnectorParameterValue(parameterId) is DoubleParameterValue doubleValue && doubleValue.Value > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Conduit connectors must be connected, while electrical and undefined-domain connectors
        /// pass regardless of connection state.
        /// </summary>
        private static bool IsRelatedConnector(this Connector connector)
        {
            return IsConduitConnector(connector) || IsElectricalOrUndefined(connector);
        }

        /// <summary>
        /// With the default argument true, this accepts connected conduit/cable tray connectors,
        /// and false accepts unconnected ones. Logical connectors are rejected either way.
        /// </summary>
        private static bool IsConduitConnector(this Connector connector, bool connected = true)
        {
            if (connector.Domain != Domain.DomainCableTrayConduit)
                return false;

            if (IsLogical(connector))
                return false;

            return connector.IsConnected == connected;
        }

        private static bool IsLogical(this Connector connector)
        {
            return connector.ConnectorType == ConnectorType.Logical;
        }

        private static bool IsElectricalOrUndefined(this Connector connector)
        {
            return connector.Domain == Domain.DomainElectrical || connector.Domain == Domain.DomainUndefined;
        }

        /// <summary>
        /// If reading Origin throws, the fallback is the element's center point, or XYZ.Zero when
        /// no element is given.
        /// </summary>
        private static XYZ GetOrigin(this Connector connector, Element element = null)
        {
            try
            {
                return connector.Origin;
            }
            catch
            {
                if (element != null)
                {
                    return element.GetCenterPoint();
                }
            }
            return XYZ.Zero;
        }
    }
}

/*
 * Finds the connectors of an MEP element and the elements at the other end of them, filtered by
 * connector domain. GetConnectorSet reads the connector set from a family instance's MEP model, a
 * system or an MEP curve. The other methods walk that set, and AllElementRefs resolves each
 * connector's references to their owners.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace zalrator.ElectricalUtils.Services
{
    public class ConnectorService
    {
        public List<Connector> GetConnectorSelect(Element element, Domain domain = Domain.DomainElectrical)
        {
            var connectors = new List<Connector>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        connectors.Add(connector);
                    }
                }
            }
            return connectors;
        }

        /// <summary>
        /// The result can contain duplicates when several connectors reach the same element.
        /// </summary>
        public List<Element> GetConnectorElements(Element element, Domain domain = Domain.DomainElectrical)
        {
            var elements = new List<Element>();
            var connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain)
                    {
                        elements.AddRange(AllElementRefs(connector));
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// References owned by the connector's own element are skipped, so only elements on the
        /// other side are returned.
        /// </summary>
        public List<Element> AllElementRefs(Connector connector)
        {
            var elements = new List<Element>();
            var owner = connector.Owner;
            foreach (var reference in connector.AllRefs)
            {
                var referenceOwner = ((Connector)reference).Owner;
                if (referenceOwner.Id != owner.Id)
                {
                    elements.Add(referenceOwner);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns null for a null element, for any other element type, for a family instance
        /// without an MEP model, and when reading the connectors throws.
        /// </summary>
        public ConnectorSet? GetConnectorSet(Element? element)
        {
            if (element == null)
                return null;

            try
            {
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel != null)
                {
                    return familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                if (element is MEPSystem mepSystem)
                {
                    return mepSystem.ConnectorManager.Connectors;
                }
                if (element is MEPCurve mepCurve)
                {
                    return mepCurve.ConnectorManager.Connectors;
                }
            }
            catch { }

            return null;
        }
    }
}

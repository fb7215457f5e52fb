/*
 * Reads MEP connectors from elements and follows them to the elements they connect to.
 * GetConnectorSet takes the connector manager of a family instance with an MEP model, an MEP
 * system or an MEP curve. It returns null for any other element or when reading throws, and
 * GetConnectors turns that null into an empty list. AllElementRefs lists, for each connector, the
 * owners of the connectors it references, leaving out the starting element. HasOrigin and
 * IsConnected return false when reading throws.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ConnectorService
    {
        /// <summary>
        /// An exception while reading Origin gives false, the same as a null origin.
        /// </summary>
        public bool HasOrigin(Connector connector)
        {
            try
            {
                return connector.Origin != null;
            }
            catch { }
            return false;
        }

        public bool IsConnected(Connector connector)
        {
            try
            {
                return connector.IsConnected;
            }
            catch { }
            return false;
        }

        public bool IsCableTrayConduit(Connector connector)
        {
            return connector.Domain == Domain.DomainCableTrayConduit;
        }

        public IEnumerable<Connector> GetConnectors(Element element)
        {
            var connectorSet = GetConnectorSet(element);
            if (connectorSet == null)
                return new List<Connector>();
            return connectorSet.Cast<Connector>();
        }

        public IEnumerable<Element> AllElementRefs(Element element)
        {
            // Owners are collected per connector with no de-duplication, so an element joined
            // through two connectors appears twice.
            return GetConnectors(element).SelectMany(c => AllElementRefs(c));
        }

        public IEnumerable<Element> AllElementRefs(Connector connector)
        {
            var element = connector.Owner;
            // Comparing ids drops any referenced connector that belongs to the starting element.
            return connector.AllRefs.OfType<Connector>()
                .Select(e => e.Owner).Where(e => e.Id != element.Id);
        }

        private ConnectorSet GetConnectorSet(Element element)
        {
            if (element == null) return null;
            try
            {
                // A family instance without an MEP model fails this test and the other type
                // checks, so it ends with null.
                if (element is FamilyInstance && (element as FamilyInstance).MEPModel != null)
                {
                    return (element as FamilyInstance).MEPModel.ConnectorManager.Connectors;
                }
                if (element is MEPSystem)
                {
                    return (element as MEPSystem).ConnectorManager.Connectors;

                }
                if (element is MEPCurve)
                {
                    return (element as MEPCurve).ConnectorManager.Connectors;
                }
            }
            catch { }
            return null;
        }
    }
}

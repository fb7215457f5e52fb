/*
 * Reads MEP connectors from elements and finds which other elements they link to. GetConnectors
 * resolves an element's connector set by its kind, and the AllElementRefs overloads walk each
 * connector's references to their owning elements. Property reads that can throw are wrapped, so
 * failures turn into false or empty results.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ConnectorService
    {
        public bool HasOrigin(Connector connector)
        {
            // Any exception while reading Origin is treated as no origin.
            try
            {
                return connector.Origin is not null;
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
        /// <summary>
        /// True only for cable tray and conduit connectors.
        /// </summary>
        public bool IsCableTrayConduit(Connector connector)
        {
            return connector.Domain == Domain.DomainCableTrayConduit;
        }

        public IEnumerable<Connector> GetConnectors(Element element)
        {
            var connectorSet = GetConnectorSet(element);
            if (connectorSet is null) return new List<Connector>();
            return connectorSet.Cast<Connector>();
        }

        /// <summary>
        /// Results are not de-duplicated, so an element linked through two connectors appears
        /// twice.
        /// </summary>
        public IEnumerable<Element> AllElementRefs(Element element)
        {
            return GetConnectors(element)
                .SelectMany(c => AllElementRefs(c));
        }

        public IEnumerable<Element> AllElementRefs(Connector connector)
        {
            // References back to the connector's own owner are dropped, leaving only other
            // elements.
            var element = connector.Owner;
            return
                connector
                .AllRefs
                .OfType<Connector>()
                .Select(e => e.Owner)
                .Where(e => e.Id != element.Id);
        }

        private ConnectorSet GetConnectorSet(Autodesk.Revit.DB.Element element)
        {
            if (element is null) return null;
            try
            {
                // Kinds are checked in this order. A family instance without an MEP model, any
                // other element kind, or any exception gives null.
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel is not null)
                {
                    return familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                else if (element is Autodesk.Revit.DB.MEPSystem mepSystem)
                {
                    return mepSystem.ConnectorManager.Connectors;
                }
                else if (element is Autodesk.Revit.DB.MEPCurve curve)
                {
                    return curve.ConnectorManager.Connectors;
                }
            }
            catch { }
            return null;
        }

    }
}

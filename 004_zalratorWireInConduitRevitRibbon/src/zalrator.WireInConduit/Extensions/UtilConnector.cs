using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Connectors of an element and the elements joined to them
    /// </summary>
    public static class UtilConnector
    {
        public static IEnumerable<Connector> GetConnectors(this Element element)
        {
            ConnectorManager connectorManager = null;
            if (element is FamilyInstance familyInstance)
                connectorManager = familyInstance.MEPModel?.ConnectorManager;
            else if (element is MEPCurve mepCurve)
                connectorManager = mepCurve.ConnectorManager;
            else if (element is MEPSystem mepSystem)
                connectorManager = mepSystem.ConnectorManager;

            if (connectorManager is null)
                return Enumerable.Empty<Connector>();
            return connectorManager.Connectors.OfType<Connector>();
        }

        /// <summary>
        /// Elements joined to the connectors of the domain
        /// </summary>
        public static List<Element> GetConnectorElements(this Element element, Domain domain = Domain.DomainElectrical)
        {
            return element.GetConnectors()
                .Where(c => c.Domain == domain)
                .SelectMany(c => c.AllRefs.OfType<Connector>())
                .Select(c => c.Owner)
                .Where(e => e != null && e.Id != element.Id)
                .ToList();
        }

        /// <summary>
        /// Whether the element has an electrical connector and carries an apparent load
        /// </summary>
        public static bool HasConnectorElectricalWithApparetLoad(this Element element)
        {
            if (!element.GetConnectors().Any(c => c.Domain == Domain.DomainElectrical))
                return false;
            var parameter = element.get_Parameter(BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
            if (parameter == null && element.Document?.GetElement(element.GetTypeId()) is Element type)
                parameter = type.get_Parameter(BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
            return parameter != null && parameter.HasValue && parameter.AsDouble() > 0;
        }

        /// <summary>
        /// Conduit and cable tray connectors that are joined to nothing
        /// </summary>
        public static List<Connector> GetConnectorNotConnectedCableTrayConduit(this Element element)
        {
            return element.GetConnectors()
                .Where(c => c.Domain == Domain.DomainCableTrayConduit && !c.IsConnected)
                .ToList();
        }

        /// <summary>
        /// Elements joined to any connector, each at its center
        /// </summary>
        public static List<ElementXYZ> GetConnectorElectricalElementXYZ(this Element element)
        {
            return element.GetConnectors()
                .SelectMany(c => c.AllRefs.OfType<Connector>())
                .Select(c => c.Owner)
                .Where(e => e != null && e.Id != element.Id)
                .GroupBy(e => e.Id)
                .Select(g => new ElementXYZ(g.First()))
                .ToList();
        }
    }
}

/*
 * Reads MEP connectors from family instances, MEP systems and MEP curves, and finds the other
 * elements those connectors are joined to. GetConnectors gets the connector set through
 * GetElementConnectorSet and returns an empty list when the element is null, of another type, or
 * throws. AllElementRefs follows each connector's AllRefs to their owners and drops the
 * connector's own owner. HasOrigin and IsConnected wrap property reads that can throw and report
 * false instead.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ConnectorService
    {
        public bool HasOrigin(Connector connector)
        {
            try
            {
                // Any exception from reading Origin is swallowed, so false covers both a null
                // origin and a failed read.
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
            var connectorSet = GetElementConnectorSet(element);

            if (connectorSet == null)
                return new List<Connector>();

            return connectorSet.Cast<Connector>();
        }
        public IEnumerable<Element> AllElementRefs(Element element)
        {
            // Lazy and not deduplicated: an element reached through several connectors appears
            // once per connector.
            return GetConnectors(element).SelectMany(e => AllElementRefs(e));
        }
        public IEnumerable<Element> AllElementRefs(Connector connector)
        {
            var owner = connector.Owner;
            return connector.AllRefs.OfType<Connector>()
                .Select(e => e.Owner)
                .Where(e => e.Id != owner.Id);
        }
        ConnectorSet GetElementConnectorSet(Element element)
        {
            if (element == null)
                return null;
            try
            {
                // MEPModel is checked because a family instance may have none; the first matching
                // type decides which manager is used.
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel != null)
                    return familyInstance.MEPModel.ConnectorManager.Connectors;

                if (element is MEPSystem mEPSystem)
                    return mEPSystem.ConnectorManager.Connectors;

                if (element is MEPCurve mEPCurve)
                    return mEPCurve.ConnectorManager.Connectors;
            }
            catch { }
            return null;
        }
    }
}

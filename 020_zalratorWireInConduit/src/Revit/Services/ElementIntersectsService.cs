/*
 * Finds elements around a given element that have an open cable tray or conduit connector lying
 * inside it. Candidates come from a bounding-box search widened by the tolerance, and each
 * candidate's connectors are then filtered through ConnectorService and OutlineService.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ElementIntersectsFactory
    {
        private readonly BoundingBoxIntersectsService boundingBoxIntersectsService;
        private readonly OutlineService outlineService;
        private readonly ConnectorService connectorService;
        public ElementIntersectsFactory()
        {
            this.boundingBoxIntersectsService = new BoundingBoxIntersectsService();
            this.outlineService = new OutlineService();
            this.connectorService = new ConnectorService();
        }

        public IEnumerable<Element> NotConnectedCableTrayConduitConnectors(Element element, BuiltInCategory builtInCategory, double tolerance)
        {
            // Wraps the single category in an array so both overloads share one search.
            return NotConnectedCableTrayConduitConnectors(element, new[] { builtInCategory }, tolerance);
        }

        public IEnumerable<Element> NotConnectedCableTrayConduitConnectors(Element element, BuiltInCategory[] builtInCategorys, double tolerance)
        {
            List<Element> elements = new List<Element>();
            var selected = boundingBoxIntersectsService.Select(element, builtInCategorys, tolerance);
            foreach (var select in selected)
            {
                // Check if any connector is not connected and is inside the element
                var any = 
                    connectorService.GetConnectors(select)
                    .Where(c => this.connectorService.HasOrigin(c))
                    .Where(c => this.connectorService.IsCableTrayConduit(c))
                    .Where(c => !this.connectorService.IsConnected(c))
                    .Where(c => this.outlineService.Contain(element, c.Origin, tolerance)).Any();
                if (any)
                {
                    elements.Add(select);
                }
            }
            return elements;
        }
    }
}

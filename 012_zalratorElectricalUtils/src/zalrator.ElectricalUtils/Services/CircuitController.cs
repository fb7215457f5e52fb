/*
 * Adds to the selection the elements connected to the selected ones, detaches selected elements
 * from their circuits, and reconnects circuits to their panels in an order chosen by picked
 * points. Select puts the connected systems into the selection; with Shift or Ctrl held it goes
 * straight on to CircuitReorder, which reads that new selection. Remove changes all selected
 * elements in one transaction. CircuitReorder groups the selected circuits by panel and
 * disconnects each group. It then reconnects them one by one, in order of weighted distance to the
 * picked points, inside a transaction group that is assimilated into one undo step.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Revit.Extensions;

namespace zalrator.ElectricalUtils.Services
{
    public class CircuitController
    {
        /// <summary>
        /// Only the application is stored; each method reads the active document, view and
        /// selection again when it is called.
        /// </summary>
        private readonly UIApplication uiapp;

        public CircuitController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        public void Select()
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var av = uidoc.ActiveView;
            var selection = uidoc.Selection;
            var connectorService = new ConnectorService();
            var selectionService = new SelectionService();
            var elements = selectionService.GetElements(uidoc, true);
            var connectors = new List<Element>();
            foreach (var element in elements)
            {
                var connectorElements = connectorService.GetConnectorElements(element, Domain.DomainElectrical);
                if (connectorElements.Any())
                {
                    connectors.AddRange(connectorElements);
                }
                // Undefined-domain connectors are collected as well, so systems reached through
                // them are also selected.
                var connectorMechanical = connectorService.GetConnectorElements(element, Domain.DomainUndefined);
                if (connectorMechanical.Any())
                {
                    connectors.AddRange(connectorMechanical);
                }
            }

            if (connectors.Any())
            {
                // Distinct drops a system reached through several connectors or elements. The new
                // ids are appended after the current selection, so what was already selected stays
                // selected.
                var elementIdsAdd = connectors.Select(e => e.Id).Distinct().ToList();
                var elementIds = selection.GetElementIds().ToList();
                var elementIdsCount = elementIds.Count;
                elementIds.AddRange(elementIdsAdd);
                selection.SetElementIds(elementIds);
                var elementIdsNew = selection.GetElementIds().Count;
                // This has to run after SetElementIds, because CircuitReorder reads the circuits
                // from the selection just set.
                if (KeyboardUtils.IsShiftOrCtrlDown())
                {
                    CircuitReorder();
                }
            }
        }

        public void Remove()
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;

            var connectorService = new ConnectorService();
            var selectionService = new SelectionService();
            var circuitService = new CircuitService();
            var elements = selectionService.GetElements(uidoc, true);

            using (var ts = new Transaction(doc))
            {
                ts.Start("Remove Circuit");

                // The key state is read once, so every element in the loop is handled the same way
                // even if the key is released partway through.
                var isShiftDown = KeyboardUtils.IsShiftOrCtrlDown();
                foreach (var element in elements)
                {
                    if (isShiftDown)
                    {
                        DisconnectPanelFromElement(element);
                    }
                    else
                    {
                        RemoveCircuitFromElement(element);
                    }
                }

                ts.CommitIgnoreFailure();
            }

            // ElectricalSystem is tested before MEPSystem because it is also an MEPSystem. The
            // MEPSystem overload deletes the whole system rather than detaching the element, so
            // the test order matters.
            void RemoveCircuitFromElement(Element element)
            {
                var connectorElectricalSystem = connectorService.GetConnectorElements(element, Domain.DomainElectrical);
                foreach (var connectorElement in connectorElectricalSystem)
                {
                    if (connectorElement is ElectricalSystem electricalSystem)
                    {
                        circuitService.RemoveElementFromCircuit(doc, element, electricalSystem);
                        continue;
                    }
                    if (connectorElement is MEPSystem mepSystem)
                    {
                        circuitService.RemoveElementFromCircuit(doc, element, mepSystem);
                        continue;
                    }
                }

                // Systems on undefined-domain connectors are deleted outright when they contain
                // the element.
                var connectorMechanicalSystem = connectorService.GetConnectorElements(element, Domain.DomainUndefined);
                foreach (var connectorElement in connectorMechanicalSystem)
                {
                    if (connectorElement is MEPSystem mepSystem)
                    {
                        circuitService.RemoveElementFromCircuit(doc, element, mepSystem);
                        continue;
                    }
                }
            }

            // Only circuits that have a panel are disconnected; the element stays in its circuit.
            void DisconnectPanelFromElement(Element element)
            {
                var connectorElectricalSystem = connectorService.GetConnectorElements(element, Domain.DomainElectrical);
                foreach (var connectorElement in connectorElectricalSystem)
                {
                    if (connectorElement is ElectricalSystem electricalSystem)
                    {
                        if (electricalSystem.BaseEquipment is not null)
                            electricalSystem.DisconnectPanel();
                    }
                }
            }
        }

        public void CircuitReorder()
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var av = uidoc.ActiveView;
            var selection = uidoc.Selection;

            // The query is deferred, so Any and GroupBy each enumerate the current selection
            // again.
            var electricalSystemElements = selection.GetElementIds()
                .Select(id => doc.GetElement(id))
                .OfType<ElectricalSystem>();

            if (electricalSystemElements.Any() == false)
                return;

            // Circuits without a panel fall under InvalidElementId and are skipped later.
            var electricalSystemByPanels = electricalSystemElements
                .GroupBy(x => (x.BaseEquipment as Element)?.Id ?? ElementId.InvalidElementId)
                .ToDictionary(gdc => gdc.Key, gdc => gdc.ToList());

            var points = new List<XYZ>();
            // Collects at most two points. A cancelled or failed pick ends the loop early, so the
            // list may hold zero, one or two points.
            do
            {
                if (TrySelectPoint(selection, out var point))
                {
                    points.Add(point);
                }
                else
                {
                    break;
                }
            }
            while (points.Count != 2);

            if (points.Any() == false)
                return;

            using (var tg = new TransactionGroup(doc))
            {
                tg.Start("Circuit Reorder");
                foreach (var electricalSystemOfPanel in electricalSystemByPanels)
                {
                    var panelId = electricalSystemOfPanel.Key;
                    if (panelId == ElementId.InvalidElementId)
                        continue;
                    var panel = doc.GetElement(panelId) as FamilyInstance;

                    // Circuits are sorted by descending weighted distance from their centers to
                    // the points. With two points, the second point counts ten times as much. For
                    // example, distances 3 and 5 give 3 + 50 = 53, so circuits far from the second
                    // point come first.
                    var circuitOrderedByDistance = electricalSystemOfPanel.Value
                        .OrderByDescending(e =>
                        {
                            var center = OriginUtils.GetCenter(e);
                            return GetDistance(center, points);
                        })
                        .ToList();

                    // With one point, reversing the descending order puts the nearest circuit
                    // first.
                    if (points.Count == 1)
                    {
                        circuitOrderedByDistance.Reverse();
                    }

                    // Every circuit of the panel is disconnected before any is reconnected, so the
                    // reconnection order is the only order that applies.
                    using (var ts = new Transaction(doc))
                    {
                        ts.Start("DisconnectPanel");
                        foreach (var electricalSystem in circuitOrderedByDistance)
                        {
                            electricalSystem.DisconnectPanel();
                        }
                        ts.Commit();
                    }

                    foreach (var electricalSystem in circuitOrderedByDistance)
                    {
                        using (var ts = new Transaction(doc))
                        {
                            ts.Start("SelectPanel");
                            // A circuit whose SelectPanel call throws is left disconnected, and
                            // the remaining circuits still continue.
                            try
                            {
                                electricalSystem.SelectPanel(panel);
                            }
                            catch { }
                            ts.Commit();
                        }
                    }
                }
                tg.Assimilate();
            }
        }

        /// <summary>
        /// Any exception from PickPoint, such as the user cancelling, gives false and XYZ.Zero.
        /// </summary>
        internal static bool TrySelectPoint(Autodesk.Revit.UI.Selection.Selection selection, out XYZ point)
        {
            try
            {
                point = selection.PickPoint("Select point to reorder circuit.");
                return true;
            }
            catch { }
            point = XYZ.Zero;
            return false;
        }

        /// <summary>
        /// Adds the distance from point to each entry, multiplying each later entry's weight by
        /// factor. For example, distances 2 and 4 with factor 10 give 2·1 + 4·10 = 42. An empty
        /// list gives 0.
        /// </summary>
        internal static double GetDistance(XYZ point, List<XYZ> points, double factor = 10)
        {
            double distance = 0;
            var distanceFactor = 1d;
            foreach (var p in points)
            {
                var distanceTemp = (point - p).GetLength();
                distance += distanceTemp * distanceFactor;
                distanceFactor = distanceFactor * factor;
            }
            return distance;
        }
    }
}

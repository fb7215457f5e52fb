/*
 * Runs Revit electrical-circuit commands on the active document: building, joining or breaking
 * circuits for selected elements, tagging them, drawing a per-panel diagram in a drafting view,
 * and adding connected elements to the selection. The selection-based commands add
 * PartTypeResolver sub-components to the selection, and all but SelectRelatedElements keep only
 * elements with an electrical connector. Each public command wraps its work in a TransactionGroup
 * that is assimilated into one undo step, and the private helpers that change the model each open
 * their own Transaction inside that group. An element's circuits are read from
 * ConnectorExtensions.GetPipingNeighbors, and the code acts only on the ElectricalSystem results.
 * A separate pair of methods attaches a logging handler to ribbon activation events and detaches
 * it after a minute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Services;
using Autodesk.Windows;
using App.ConnectorTools;
using Resources;

namespace CircuitParameterHelpers
{
    internal class CircuitCommands
    {
        /// <summary>
        /// The only instance state, set once. Every command reads the active UI document and its
        /// selection from it at call time, so a command acts on whichever document is active when
        /// it runs.
        /// </summary>
        private UIApplication uiApplication;
        public CircuitCommands(UIApplication application)
        {
            uiApplication = application;
        }

        /// <summary>
        /// Picks one of three modes by how many filtered elements already have neighbors. If all
        /// do, each is taken off every circuit it is on. If only some do, the whole list is offered
        /// to each circuit found on those. If none do, a new circuit is built from the first
        /// element, the rest are added, a panel is chosen and all are tagged. For example, with
        /// three elements of which one is on a circuit, the other two join that circuit.
        /// </summary>
        public void CreateCircuitsFromSelection()
        {
            var document = uiApplication.ActiveUIDocument.Document;

            var elements = new List<Element>();

            var selectedIds = uiApplication.ActiveUIDocument.Selection.GetElementIds();
            foreach (var selectedId in selectedIds)
            {
                var element = document.GetElement(selectedId);
                if (element is not null)
                {
                    elements.Add(element);
                    // Sub-components are added next to their parent, so an assembly and its nested
                    // parts are both processed. A part that is also selected directly appears
                    // twice.
                    foreach (var subElement in PartTypeResolver.GetSubComponents(element))
                    {
                        elements.Add(subElement);
                    }
                }
            }

            // Dropping elements without an electrical connector also guarantees that
            // CreateElectricalSystem and SelectNearestPanel find a first electrical connector on
            // any element they are given.
            elements = elements.Where(item => ConnectorExtensions.GetConnectorsInDomain(item, Domain.DomainElectrical).Any()).ToList();
            if (elements.Count == 0)
            {
                // Returning before the group starts means an empty or non-electrical selection
                // leaves no undo entry.
                return;
            }
            zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text56()}{elements.Count}", StringTable.Text57(), StringTable.Text58(), 60);

            // Because of the using declaration, an exception escaping before Assimilate disposes
            // the unassimilated group, which rolls back every inner transaction already committed.
            using var transactionGroup = new TransactionGroup(document, GetType().Name);
            transactionGroup.Start();

            var elementsWithSystems = elements.Where(item => ConnectorExtensions.GetPipingNeighbors(item).Any()).ToList();
            zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text59()}{elementsWithSystems.Count}", StringTable.Text57(), StringTable.Text58(), 68);
            if (elementsWithSystems.Count == elements.Count)
            {
                foreach (var element in elements)
                {
                    foreach (var related in ConnectorExtensions.GetPipingNeighbors(element))
                    {
                        if (related is ElectricalSystem electricalSystem)
                        {
                            // Runs only when every element is already on a circuit, so the command
                            // acts as a toggle that takes the whole selection off its circuits.
                            RemoveElementFromSystem(document, element, electricalSystem);
                        }
                    }
                }
            }
            else if (elementsWithSystems.Any())
            {
                foreach (var element in elementsWithSystems)
                {
                    foreach (var related in ConnectorExtensions.GetPipingNeighbors(element))
                    {
                        if (related is ElectricalSystem electricalSystem)
                        {
                            zalrator.WireInConduit.Log.WriteLine(related.Name ?? StringTable.Text9(), StringTable.Text57(), StringTable.Text58(), 98);
                            // Every element in the list is offered to each circuit found.
                            // AddElementToSystem skips elements that already have neighbors, so
                            // only unconnected ones join, but every element is still passed to
                            // TagElement. The loop repeats for each circuit on each circuited
                            // element.
                            foreach (var target in elements)
                            {
                                AddElementToSystem(document, target, electricalSystem);
                                TagElement(document, target);
                            }
                        }
                    }
                }
            }
            else
            {
                // The first element's first electrical connector fixes the system type of the new
                // circuit.
                var firstElement = elements.First();
                var newSystem = CreateElectricalSystem(document, firstElement);

                // The first element now reports the new circuit as a neighbor, so
                // AddElementsToSystem filters it out and adds only the others.
                AddElementsToSystem(document, elements, newSystem);
                // Acts only if CreateElectricalSystem left the circuit without a panel; otherwise
                // it returns early.
                SelectNearestPanel(document, firstElement);
                foreach (Element element in elements)
                {
                    TagElement(document, element);
                }
            }

            transactionGroup.Assimilate();
        }

        /// <summary>
        /// Uses the same selection gathering and filtering as CreateCircuitsFromSelection, then
        /// takes each element off every ElectricalSystem among its neighbors. Each removal runs in
        /// its own transaction, and all of them merge into one undo step. Elements with no circuit
        /// produce only a log line.
        /// </summary>
        public void CreateCircuitsPerElement()
        {
            var document = uiApplication.ActiveUIDocument.Document;

            var elements = new List<Element>();

            var selectedIds = uiApplication.ActiveUIDocument.Selection.GetElementIds();
            foreach (var selectedId in selectedIds)
            {
                var element = document.GetElement(selectedId);
                if (element is not null)
                {
                    elements.Add(element);
                    foreach (var subElement in PartTypeResolver.GetSubComponents(element))
                    {
                        elements.Add(subElement);
                    }
                }
            }

            elements = elements.Where(item => ConnectorExtensions.GetConnectorsInDomain(item, Domain.DomainElectrical).Any()).ToList();
            if (elements.Count == 0)
            {
                return;
            }
            zalrator.WireInConduit.Log.WriteLine($"{elements.Count}", StringTable.Text60(), StringTable.Text58(), 232);

            using var transactionGroup = new TransactionGroup(document, GetType().Name);
            transactionGroup.Start();
            foreach (var element in elements)
            {
                zalrator.WireInConduit.Log.WriteLine($"{element.Id}", StringTable.Text60(), StringTable.Text58(), 240);
                foreach (var related in ConnectorExtensions.GetPipingNeighbors(element))
                {
                    if (related is ElectricalSystem electricalSystem)
                    {
                        zalrator.WireInConduit.Log.WriteLine($"{related.Id}{StringTable.Text61()}", StringTable.Text60(), StringTable.Text58(), 246);
                        RemoveElementFromSystem(document, element, electricalSystem);
                    }
                }
            }
            transactionGroup.Assimilate();
        }

        /// <summary>
        /// TagElement skips elements that already have a tag in the active view, so running this
        /// twice adds no duplicate tags.
        /// </summary>
        public void TagSelectedElements()
        {
            var document = uiApplication.ActiveUIDocument.Document;

            var elements = new List<Element>();

            var selectedIds = uiApplication.ActiveUIDocument.Selection.GetElementIds();
            foreach (var selectedId in selectedIds)
            {
                var element = document.GetElement(selectedId);
                if (element is not null)
                {
                    elements.Add(element);
                    foreach (var subElement in PartTypeResolver.GetSubComponents(element))
                    {
                        elements.Add(subElement);
                    }
                }
            }

            elements = elements.Where(item => ConnectorExtensions.GetConnectorsInDomain(item, Domain.DomainElectrical).Any()).ToList();
            if (elements.Count == 0)
            {
                return;
            }

            using var transactionGroup = new TransactionGroup(document, GetType().Name);
            transactionGroup.Start();
            foreach (var element in elements)
            {
                TagElement(document, element);
            }
            transactionGroup.Assimilate();
        }

        /// <summary>
        /// Draws one row per panel in a drafting view. Each circuit fed by that panel becomes a
        /// line from the origin to a point, a small shape at that point and a text label.
        /// </summary>
        public void DrawCircuitDiagram()
        {
            var systemType = ElectricalSystemType.PowerCircuit;
            var document = uiApplication.ActiveUIDocument.Document;
            // The list returned for wire systems is extended in place with conduit systems. A
            // system returned by both calls is drawn twice.
            var systems = ElectricalSystemExtensions.GetWireElectricalSystems(document);
            systems.AddRange(ElectricalSystemExtensions.GetConduitElectricalSystems(document));
            if (systems.Count == 0)
            {
                return;
            }
            // Circuits without BaseEquipment are grouped under InvalidElementId, and the next
            // statement drops that group, so circuits with no panel are never drawn.
            var systemsByPanel = systems
                .GroupBy(system => system.BaseEquipment is not null ? system.BaseEquipment.Id : ElementId.InvalidElementId)
                .ToDictionary(group => group.Key, group => group.ToList());
            systemsByPanel = systemsByPanel.Where(pair => !pair.Key.Equals(ElementId.InvalidElementId)).ToDictionary(pair => pair.Key, pair => pair.Value);
            // Only the first system of each panel group is checked, so a panel's circuits are kept
            // or dropped together based on that one system.
            systemsByPanel = systemsByPanel.Where(pair => pair.Value.First().SystemType.Equals(systemType)).ToDictionary(pair => pair.Key, pair => pair.Value);

            if (systemsByPanel.Count == 0)
            {
                return;
            }

            using var transactionGroup = new TransactionGroup(document, GetType().Name);
            transactionGroup.Start();

            View view = null;
            // Clearing old lines and text notes keeps a redraw from stacking on earlier output.
            // This runs in its own transaction so the view exists before the per-circuit
            // transactions use it.
            using (Transaction transaction = new(document, GetType().Name))
            {
                transaction.Start();
                view = ViewHelpers.GetOrCreateDraftingView(document, StringTable.Text62());

                ViewHelpers.DeleteElementsOfCategory(view, BuiltInCategory.OST_Lines);
                ViewHelpers.DeleteElementsOfCategory(view, BuiltInCategory.OST_TextNotes);

                transaction.Commit();
            }

            // Rows start at 1 for the first panel and become the y coordinate, so each panel's
            // circuits lie on their own horizontal line.
            int row = 0;
            foreach (var pair in systemsByPanel)
            {
                row += 1;
                ElementId panelId = pair.Key;
                List<ElectricalSystem> panelSystems = pair.Value;
                zalrator.WireInConduit.Log.WriteLine($"{panelId}", StringTable.Text63(), StringTable.Text58(), 363);
                foreach (var system in panelSystems)
                {
                    // The shape has 12 sides when CategoryChecks.IsCategoryTen is true for the
                    // system, otherwise 3.
                    int sides = 12;
                    if (!CategoryChecks.IsCategoryTen(system))
                    {
                        sides = 3;
                    }
                    // Each circuit is drawn in its own transaction. If one throws, the exception
                    // leaves the method and the undisposed group rolls back the whole diagram,
                    // including the view clearing.
                    using (Transaction transaction = new(document, GetType().Name))
                    {
                        transaction.Start();

                        // The x coordinate is the leading integer of the circuit number, and y is
                        // the panel row, both in internal units. For example, a circuit on the
                        // second panel whose number parses to 7 is placed at (7, 2, 0).
                        XYZ point = new(StringExtensions.ParseLeadingInt(system.CircuitNumber), row, 0);

                        document.Create.NewDetailCurve(view, CurveGeometry.CreateLine(XYZ.Zero, point));
                        document.Create.NewDetailCurveArray(view, CurveGeometry.CreatePolygonCurves(point, 0.5, sides, 0));
                        CreateCircuitLabel(view, point, ElectricalSystemExtensions.GetElementName(system));
                        transaction.Commit();
                    }

                    zalrator.WireInConduit.Log.WriteLine(StringTable.Text64() + system.PanelName + StringTable.Text64() + ElectricalSystemExtensions.GetElementName(system), StringTable.Text63(), StringTable.Text58(), 385);
                }
            }
            transactionGroup.Assimilate();
        }

        /// <summary>
        /// Must be called inside an open transaction. It uses the document's default text note type
        /// and places the text centered horizontally on the point, with no rotation.
        /// </summary>
        public TextNote CreateCircuitLabel(View view, XYZ point, string text)
        {
            Document document = view.Document;
            ElementId textTypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);

            var options = new TextNoteOptions(textTypeId);
            options.HorizontalAlignment = HorizontalTextAlignment.Center;
            options.Rotation = 0;
            var textNote = TextNote.Create(document, view.Id, point, text, options);

            return textNote;
        }

        /// <summary>
        /// Looks only at tags in the element's document's active view. The tag map is rebuilt on
        /// every call, so tagging N elements scans all tags N times.
        /// </summary>
        private bool IsAlreadyTagged(Element element)
        {
            var document = element.Document;
            var view = document.ActiveView;

            var tags = new FilteredElementCollector(document, view.Id).OfClass(typeof(IndependentTag)).Cast<IndependentTag>();
            var tagsByElement = tags.GroupBy(tag =>
                {
                    var taggedElement = IndependentTagExtensions.GetTaggedElement(tag);
                    // Tags whose target cannot be resolved are grouped under InvalidElementId.
                    // Other tags are keyed by GetRunOrElementId, so a match depends on that value
                    // equalling element.Id.
                    return taggedElement is not null ? ConduitExtensions.GetRunOrElementId(taggedElement) : ElementId.InvalidElementId;
                })
                .ToDictionary(group => group.Key, group => group.ToList());
            if (tagsByElement.ContainsKey(element.Id))
            {
                return true;
            }

            return false;
        }

        private void TagElement(Document document, Element element)
        {
            if (IsAlreadyTagged(element))
            {
                return;
            }

            var view = document.ActiveView;
            // The element's center point is the default tag position. It is replaced by the
            // bounding-box midpoint whenever the element has a box in the active view.
            var tagLocation = ElementPlacement.GetCenterPoint(element);

            var elementLocation = tagLocation;
            var boundingBox = element.get_BoundingBox(view);
            if (boundingBox is not null)
            {
                tagLocation = (boundingBox.Max + boundingBox.Min) / 2;
            }

            // A 0.4 offset is scaled by the view scale over 100 and divided by 0.3048, which
            // converts metres to feet. At 1:100 this gives about 1.312 ft; at 1:50 it gives about
            // 0.656 ft.
            double offset = 0.4;

            offset *= view.Scale / 100.0;
            offset /= 0.3048;

            // For family instances, the horizontal positions of the center point and the box
            // midpoint are compared. If they differ by more than 0.1 ft, the tag is pushed out by
            // the offset along the instance's facing direction. Other elements keep the midpoint.
            if (element is FamilyInstance familyInstance)
            {
                // Flat the location Z
                var flatLocation = tagLocation;
                flatLocation -= new XYZ(0, 0, flatLocation.Z);
                elementLocation -= new XYZ(0, 0, elementLocation.Z);

                // If the location is not the same, then adjust;
                if (elementLocation.DistanceTo(flatLocation) > 0.1)
                {
                    tagLocation += offset * familyInstance.FacingOrientation;
                }
            }

            using var transaction = new Transaction(document);
            transaction.Start(StringTable.Text65());

            // Any exception from IndependentTag.Create is swallowed and the transaction still
            // commits, so an element that cannot be tagged by category stays untagged with no
            // message or log.
            try
            {
                IndependentTag.Create(document, view.Id, new(element), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, tagLocation);
            }
            catch
            { }

            transaction.Commit();
        }

        /// <summary>
        /// Unlike the other selection commands, this does not filter by electrical connectors.
        /// Piping and HVAC neighbors of every gathered element are collected. No transaction is
        /// opened, because only the selection changes.
        /// </summary>
        public void SelectRelatedElements()
        {
            var document = uiApplication.ActiveUIDocument.Document;

            var elements = new List<Element>();

            var selectedIds = uiApplication.ActiveUIDocument.Selection.GetElementIds();
            foreach (var selectedId in selectedIds)
            {
                var element = document.GetElement(selectedId);
                if (element is not null)
                {
                    elements.Add(element);
                    foreach (var subElement in PartTypeResolver.GetSubComponents(element))
                    {
                        elements.Add(subElement);
                    }
                }
            }

            if (elements.Count == 0)
            {
                return;
            }

            var relatedElements = new List<Element>();
            foreach (var element in elements)
            {
                var systems = ConnectorExtensions.GetPipingNeighbors(element);
                if (systems.Any())
                    relatedElements.AddRange(systems);
                var neighbors = ConnectorExtensions.GetHvacNeighbors(element);
                if (neighbors.Any())
                    relatedElements.AddRange(neighbors);
            }

            if (relatedElements.Any())
            {
                // Distinct removes an element that is reached from several selected elements.
                var relatedIds = relatedElements.Select(item => item.Id).Distinct().ToList();

                // The current selection is read again and the related ids are appended, so the
                // original selection stays selected. A related element that was already selected
                // appears twice in the list.
                var selectionIds = uiApplication.ActiveUIDocument.Selection.GetElementIds().ToList();
                zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text56()}{selectionIds.Count}{StringTable.Text66()}{relatedIds.Count}", StringTable.Text67(), StringTable.Text58(), 594);
                selectionIds.AddRange(relatedIds);
                uiApplication.ActiveUIDocument.Selection.SetElementIds(selectionIds);
            }

        }

        /// <summary>
        /// Adds several elements to a circuit in one transaction. Afterwards it removes any members
        /// that were neither in the circuit before nor among the added elements.
        /// </summary>
        private void AddElementsToSystem(Document document, List<Element> elements, ElectricalSystem electricalSystem)
        {
            // Elements that already report neighbors are skipped. If none remain, no transaction
            // is opened.
            elements = elements.Where(item => !ConnectorExtensions.GetPipingNeighbors(item).Any()).ToList();
            if (elements.Count == 0)
            {
                return;
            }

            using var transaction = new Transaction(document, GetType().Name);
            transaction.Start();
            ElementSet elementSet = document.Application.Create.NewElementSet();
            foreach (Element element in elements)
            {
                elementSet.Insert(element);
            }
            // Snapshot of the members before adding, used later to decide which members are
            // allowed to stay.
            List<Element> systemElements = ElementSetExtensions.ToElementList(electricalSystem.Elements);
            // Example: a circuit with 3 members plus 2 added elements gives an expected count of
            // 5.
            int expectedCount = electricalSystem.Elements.Size + elementSet.Size;
            zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text69()}{expectedCount}", StringTable.Text70(), StringTable.Text58(), 766);
            zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text71()}{electricalSystem.Elements.Size}", StringTable.Text70(), StringTable.Text58(), 767);
            electricalSystem.AddToCircuit(elementSet);
            zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text72()}{electricalSystem.Elements.Size}", StringTable.Text70(), StringTable.Text58(), 769);
            // If the circuit holds 7 members after adding, the 2 that are neither original members
            // nor added elements are collected into the set and removed.
            if (electricalSystem.Elements.Size != expectedCount)
            {
                zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text73()}{electricalSystem.Elements.Size - expectedCount}", StringTable.Text70(), StringTable.Text58(), 773);

                var keepIds = elements.Select(item => item.Id).ToList();
                keepIds.AddRange(systemElements.Select(item => item.Id));

                var currentElements = ElementSetExtensions.ToElementList(electricalSystem.Elements);
                elementSet.Clear();
                foreach (var current in currentElements)
                {
                    if (!keepIds.Contains(current.Id))
                    {
                        elementSet.Insert(current);
                    }
                }

                zalrator.WireInConduit.Log.WriteLine($"{StringTable.Text74()}{elementSet.Size}", StringTable.Text70(), StringTable.Text58(), 788);
                // The panel is detached before the removal and reattached afterwards. If
                // reattaching throws, the message is logged and the transaction still commits,
                // leaving the circuit without a panel.
                FamilyInstance panel = electricalSystem.BaseEquipment;
                if (panel != null)
                {
                    electricalSystem.DisconnectPanel();
                }
                electricalSystem.RemoveFromCircuit(elementSet);
                try
                {
                    if (panel != null)
                    {
                        electricalSystem.SelectPanel(panel);
                    }
                }
                catch (Exception ex)
                {
                    zalrator.WireInConduit.Log.WriteLine(ex.Message ?? StringTable.Text9(), StringTable.Text70(), StringTable.Text58(), 807);
                }
            }

            TransactionHelpers.CommitSilently(transaction);
        }

        /// <summary>
        /// Builds a circuit from the element's first electrical connector and tries to connect it
        /// to the nearest matching panel, all in one transaction.
        /// </summary>
        private ElectricalSystem CreateElectricalSystem(Document document, Element element)
        {
            var connector = ConnectorExtensions.GetConnectorsInDomain(element, Domain.DomainElectrical).First();
            ElectricalSystemType systemType = connector.ElectricalSystemType;

            ElectricalSystem electricalSystem = null;
            using var transaction = new Transaction(document, GetType().Name);
            transaction.Start();

            string parameterName = StringTable.Text68();
            GlobalParameterService globalParameterService = new();
            // A temporary electrical-potential global parameter with value 0 is created on every
            // call and deleted before commit. For power circuits, the connector voltage is linked
            // to it while the circuit is created and a panel is chosen.
            GlobalParameter globalParameter = globalParameterService.Create(document, new()
            {
                Name = parameterName,
                Type = ForgeParameterTypeId.ElectricalPotential,
                Group = ForgeGroupTypeId.Electrical,
                Value = 0.0
            });

            // Prepare the ElectricalSystem to resolver bug with the panel.
            if (systemType == ElectricalSystemType.PowerCircuit)
            {
                Parameter parameter = ConnectorExtensions.GetConnectorParameter(connector, BuiltInParameter.RBS_ELEC_VOLTAGE);
                if (parameter.Element is FamilyInstance && parameter.CanBeAssociatedWithGlobalParameters())
                {
                    // The global value is set to the voltage's own value before linking, so the
                    // association leaves the connector voltage unchanged.
                    GlobalParameterExtensions.SetGlobalParameterValue(document, parameterName, parameter.AsDouble());
                    parameter.AssociateWithGlobalParameter(globalParameter.Id);
                }
            }

            electricalSystem = ElectricalSystem.Create(connector, systemType);

            // Candidate panels are electrical equipment in the active view that has at least one
            // electrical connector of the same system type as the new circuit.
            var panels = new FilteredElementCollector(document, document.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .Cast<FamilyInstance>()
                .Where(panel => ConnectorExtensions.GetConnectorsInDomain(panel, Domain.DomainElectrical)
                    .Where(panelConnector => panelConnector.ElectricalSystemType.Equals(systemType)).Any())
                .ToList();

            // Panels are tried nearest first, by distance between center points. The first
            // SelectPanel that succeeds ends the loop; failures are swallowed. If every panel
            // fails, the circuit is returned without a panel.
            foreach (var panel in panels.OrderBy(item => ElementPlacement.GetCenterPoint(item).DistanceTo(ElementPlacement.GetCenterPoint(element))).ToList())
            {
                try
                {
                    electricalSystem.SelectPanel(panel);
                    break;
                }
                catch
                {
                }
            }

            // Return to Empty Global Parameter
            if (systemType == ElectricalSystemType.PowerCircuit)
            {
                Parameter parameter = ConnectorExtensions.GetConnectorParameter(connector, BuiltInParameter.RBS_ELEC_VOLTAGE);
                if (parameter.Element is FamilyInstance && parameter.CanBeAssociatedWithGlobalParameters())
                {
                    parameter.DissociateFromGlobalParameter();
                }
            }
            // The parameter is dissociated above before this deletion, so the connector no longer
            // references it when it is removed.
            GlobalParameterExtensions.DeleteGlobalParameter(document, parameterName);

            transaction.Commit();

            return electricalSystem;
        }

        /// <summary>
        /// Only the element's first neighbor is considered. If that neighbor is not an
        /// ElectricalSystem, or it already has a panel, nothing changes.
        /// </summary>
        private void SelectNearestPanel(Document document, Element element)
        {
            var electricalSystem = ConnectorExtensions.GetPipingNeighbors(element).FirstOrDefault() as ElectricalSystem;
            if (electricalSystem is null)
            {
                return;
            }

            if (electricalSystem.BaseEquipment is not null)
            {
                return;
            }

            var systemType = ConnectorExtensions.GetConnectorsInDomain(element, Domain.DomainElectrical).First().ElectricalSystemType;

            using var transaction = new Transaction(document, GetType().Name);
            transaction.Start();

            // Uses the same candidate search and nearest-first order as CreateElectricalSystem.
            // The transaction commits even when no panel accepts the circuit.
            var panels = new FilteredElementCollector(document, document.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .Cast<FamilyInstance>()
                .Where(panel => ConnectorExtensions.GetConnectorsInDomain(panel, Domain.DomainElectrical)
                    .Where(panelConnector => panelConnector.ElectricalSystemType.Equals(systemType)).Any())
                .ToList();

            foreach (var panel in panels.OrderBy(item => ElementPlacement.GetCenterPoint(item).DistanceTo(ElementPlacement.GetCenterPoint(element))).ToList())
            {
                try
                {
                    electricalSystem.SelectPanel(panel);
                    break;
                }
                catch
                {
                }
            }

            transaction.Commit();
        }

        /// <summary>
        /// Adds one element without checking whether the circuit picked up extra members, unlike
        /// AddElementsToSystem. An element that already has neighbors is skipped.
        /// </summary>
        private void AddElementToSystem(Document document, Element element, ElectricalSystem electricalSystem)
        {
            if (ConnectorExtensions.GetPipingNeighbors(element).Any())
            {
                return;
            }

            using var transaction = new Transaction(document, GetType().Name);
            transaction.Start();
            var elementSet = document.Application.Create.NewElementSet();
            elementSet.Insert(element);

            zalrator.WireInConduit.Log.WriteLine($"{electricalSystem.Elements.Size}", StringTable.Text75(), StringTable.Text58(), 845);
            electricalSystem.AddToCircuit(elementSet);
            zalrator.WireInConduit.Log.WriteLine($"{electricalSystem.Elements.Size}", StringTable.Text75(), StringTable.Text58(), 850);

            TransactionHelpers.CommitSilently(transaction);
        }

        /// <summary>
        /// Follows the same order as the cleanup in AddElementsToSystem: detach the panel, remove
        /// the element, then try to reattach the panel. A reattach failure is logged, and the
        /// transaction still commits.
        /// </summary>
        private void RemoveElementFromSystem(Document document, Element element, ElectricalSystem electricalSystem)
        {
            using var transaction = new Transaction(document, GetType().Name);

            transaction.Start();
            var elementSet = document.Application.Create.NewElementSet();
            elementSet.Insert(element);

            FamilyInstance panel = electricalSystem.BaseEquipment;
            if (panel != null)
            {
                electricalSystem.DisconnectPanel();
            }
            electricalSystem.RemoveFromCircuit(elementSet);
            try
            {
                if (panel != null)
                {
                    electricalSystem.SelectPanel(panel);
                }
            }
            catch (Exception ex)
            {
                zalrator.WireInConduit.Log.WriteLine(ex.Message ?? StringTable.Text9(), StringTable.Text76(), StringTable.Text58(), 884);
            }

            TransactionHelpers.CommitSilently(transaction);
        }

        /// <summary>
        /// The handler stays attached for 60 000 ms. The removal then runs on a thread-pool thread
        /// after the delay, not on Revit's UI thread. Calling this again before the delay ends
        /// attaches a second copy of the handler.
        /// </summary>
        public void SubscribeToUiActivation()
        {
            ComponentManager.UIElementActivated += ApplicationServices_UIElementActivated;
            Task.Run(async () =>
            {
                await Task.Delay(60000);
                UnsubscribeFromUiActivation();
            });
        }

        public void UnsubscribeFromUiActivation()
        {
            ComponentManager.UIElementActivated -= ApplicationServices_UIElementActivated;
        }

        /// <summary>
        /// Logs the activated item's text and id and the UI element's Uid, separated by
        /// StringTable.Text30. Events without an item are ignored.
        /// </summary>
        private void ApplicationServices_UIElementActivated(object sender, UIElementActivatedEventArgs e)
        {
            if (e.Item is not null)
            {
                zalrator.WireInConduit.Log.WriteLine($"{e.Item.Text}{StringTable.Text30()}{e.Item.Id}{StringTable.Text30()}{e.UiElement.Uid}", StringTable.Text77(), StringTable.Text58(), 923);
            }
        }
    }
}

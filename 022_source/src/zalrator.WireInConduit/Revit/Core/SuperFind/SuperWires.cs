/*
 * Builds and maintains SuperWire objects (hot, neutral, ground, data, switch return, command and
 * parallel conductors) for Revit electrical circuits by routing over a SuperGrid of connected
 * elements. GetCalculateWires is the core: for each circuit it picks a strategy by system type,
 * finds paths through the circuit's neighbour elements, and collects the resulting wires in a
 * scratch list. It also adds penalties to the grid so later routes are steered. Permanent
 * penalties grow with conductor counts, while temporary ones come from stored red/green routes or
 * favour a circuit's own elements. After all circuits are routed, shared ground wires are trimmed
 * to one per element. The public update methods recompute wires for selected systems and merge
 * them into SuperWireCollection, matching existing wires through Similar.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class SuperWires
    {
        /// <summary>
        /// Base permanent penalty per conductor: AddWires multiplies it by each conductor count, so
        /// a circuit with 3 hot conductors adds 0.3 to every run on its phase path, and
        /// CreateDataWireDefault adds it once to each element of a data path.
        /// </summary>
        private const double DefaultPenaltyValue = 0.1;
        /// <summary>
        /// Temporary penalty put on the elements a stored route marks red; GreenPenalty is the
        /// negative one put on elements it marks green. Both are applied only in
        /// UpdateSuperGridPenaltyStorageRoutes.
        /// </summary>
        private const double RedPenalty = 1e+09;
        private const double GreenPenalty = -1e+06;
        /// <summary>
        /// Published wire set: CalculateWires appends to it, the UpdateSuperWire overloads merge
        /// into it, and Dictionary indexes it by element id.
        /// </summary>
        public ObservableCollection<SuperWire> SuperWireCollection { get; set; }
            = new ObservableCollection<SuperWire>();
        /// <summary>
        /// Ids that currently carry temporary red/green penalties on the grid, kept so they can be
        /// cleared before the next element's stored route is applied; only one element's stored
        /// route is active at a time.
        /// </summary>
        private readonly List<ElementId> penaltyElementIds = new List<ElementId>();
        private SuperGrid superGrid;
        /// <summary>
        /// Scratch output of GetCalculateWires. It is cleared at the start of each calculation and
        /// returned as the same instance, so a caller must consume the returned list before
        /// starting another calculation. AddSuperWire writes here, not to SuperWireCollection.
        /// </summary>
        private readonly List<SuperWire> AddSuperWireTemp = new List<SuperWire>();
        private readonly SwitchSystemService switchSystemService;
        private readonly FamilyParameterFindSwitchFactory familySwitchService;
        /// <summary>
        /// SuperWire Constructor
        /// </summary>
        /// <param name="superGrid"></param>
        public SuperWires(SuperGrid superGrid)
        {
            // The grid is shared. Permanent penalties added by every calculation stay on it and
            // influence all later routing through this instance.
            this.superGrid = superGrid;
            this.switchSystemService = new SwitchSystemService();
            this.familySwitchService = new FamilyParameterFindSwitchFactory();
        }

        /// <summary>
        /// Document
        /// </summary>
        public Document Document { get => superGrid.Document; }

        /// <summary>
        /// Nodes
        /// </summary>
        internal List<SuperNode> SuperGridNodes => superGrid.Nodes;

        /// <summary>
        /// Update the the <see cref="SuperWire"/> exist with <see cref="superWire"/> SuperWire
        /// </summary>
        /// <param name="updatePanel">Update All Panels</param>
        public bool UpdateSuperWire(IEnumerable<SuperWire> superWire, bool updatePanel = true)
        {
            // Null or empty input returns false and leaves the collection unchanged.
            if (superWire == null)
                return false;
            if (superWire.Any() == false)
                return false;

            var stopwatch = Stopwatch.StartNew();
            // Distinct panel ids of the given wires. Wires without a system or panel give null,
            // and OfType drops those nulls.
            var panelIds = superWire
                .Select(e => e.ElectricalSystem?.BaseEquipment?.Id)
                .OfType<ElementId>().Distinct();
            // Deferred query, re-run at every enumeration. New wires appended at the end of the
            // loop are therefore visible to the Similar checks of later iterations.
            var superWireFind = SuperWireCollection.Where(wire =>
            {
                // With updatePanel, every wire fed by any of the same panels is recomputed;
                // otherwise only wires of the same electrical systems are.
                if (updatePanel)
                    return panelIds.Any(panel => wire.ElectricalSystem?.BaseEquipment?.Id == panel);
                return superWire.Any(e => wire.ElectricalSystem?.Id == e.ElectricalSystem?.Id);
            });
            // Circuits of the matched wires, deduplicated by id and keeping the first of each, so
            // each circuit is routed once.
            var elements = superWireFind
                .Select(e => e.Circuit)
                .GroupBy(e => e.Id)
                .ToDictionary(e => e.Key, e => e.FirstOrDefault())
                .Values.ToList();

            // Recomputes with the default penalty, which also adds permanent penalty again along
            // the new paths.
            var newCollection = GetCalculateWires(elements);
            var touched = false;
            foreach (var newWire in newCollection)
            {
                // ToList materialises the matches before the collection can change. Matching wires
                // are updated in place and unmatched new wires are appended. Existing wires with
                // no counterpart stay, and touched becomes true only through updates, never
                // through additions.
                var updates = superWireFind.Where(e => e.Similar(newWire)).ToList();
                if (updates.Any())
                {
                    foreach (var update in updates)
                    {
                        update.Update(newWire);
                        touched = true;
                    }
                    continue;
                }
                SuperWireCollection.Add(newWire);
            }
            stopwatch.Stop();
            return touched;
        }

        /// <summary>
        /// Update the the <see cref="SuperWire"/> exist with <see cref="superWire"/> SuperWire
        /// </summary>
        public bool UpdateSuperWire(SuperWire superWire)
        {
            var touched = false;
            // A null wire returns false.
            if (superWire == null) return touched;

            var electricalSystem = superWire.ElectricalSystem;
            // Deferred match on the same system id, re-evaluated for each new wire, including
            // wires appended during this loop.
            var superWireFind = SuperWireCollection.Where(e => e.ElectricalSystem?.Id == electricalSystem.Id);
            // A negative temporary penalty on the wire's current elements favours its existing
            // route during the recalculation. It is removed again before returning.
            superGrid.AddPenaltyTemp(superWire.ElementIds, -1);
            var newCollection = GetCalculateWires(new List<Element>()
            {
                electricalSystem
            });
            foreach (var newWire in newCollection)
            {
                var updates = superWireFind.Where(e => e.Similar(newWire)).ToList();
                if (updates.Any())
                {
                    foreach (var update in updates)
                    {
                        update.Update(newWire);
                        touched = true;
                    }
                    continue;
                }
                SuperWireCollection.Add(newWire);
            }
            superGrid.ClearPenaltyTemp(superWire.ElementIds);
            return touched;
        }

        /// <summary>
        /// Remove the wires of the same system and insert the recalculated wires at the start
        /// </summary>
        private bool UpdateSuperWireRemoveInsert(SuperWire superWire)
        {
            var touched = false;
            if (superWire == null) return touched;

            var electricalSystem = superWire.ElectricalSystem;
            // ToList is required because the loop below removes from the collection that this
            // query reads.
            var superWireFindRemove = SuperWireCollection.Where(e => e.ElectricalSystem?.Id == electricalSystem.Id).ToList();

            foreach (var item in superWireFindRemove)
            {
                // touched reports whether any old wire of the system was removed, not whether new
                // ones were produced.
                touched |= SuperWireCollection.Remove(item);
            }

            superGrid.AddPenaltyTemp(superWire.ElementIds, -1);
            var newCollection = GetCalculateWires(new List<Element>()
            {
                electricalSystem
            });
            // Inserting the reversed list at index 0 keeps the computed order at the front: new
            // [A, B, C] inserts C, then B, then A, giving [A, B, C, ...].
            foreach (var newWire in newCollection.Reverse())
            {
                SuperWireCollection.Insert(0, newWire);
            }
            superGrid.ClearPenaltyTemp(superWire.ElementIds);
            return touched;
        }

        /// <summary>
        /// Calculate <see cref="SuperWire"/> from <see cref="Element"/> list
        /// </summary>
        public void CalculateWires(IList<Element> mepSystems)
        {
            // Appends without matching existing wires, so calculating the same systems twice
            // leaves duplicates in the collection.
            var GetDefaultPenaltyValue = DefaultPenaltyValue;

            var newCollection = GetCalculateWires(mepSystems, GetDefaultPenaltyValue);

            foreach (var superWire in newCollection)
            {
                SuperWireCollection.Add(superWire);
            }
        }

        private IList<SuperWire> GetCalculateWires(IList<Element> mepSystems, double penaltyValue = DefaultPenaltyValue)
        {
            // Wires from the previous calculation are discarded here, which also empties any list
            // returned earlier.
            AddSuperWireTemp.Clear();

            // Switch systems per electrical system id, read once for the whole batch.
            Dictionary<ElementId, List<MEPSystem>> dictionarySwitchSystems = switchSystemService.SelectElectricalSystemIdWithSwitchSystems(superGrid.Document);

            // When Update returns true the loop stops early. Wires collected so far are still
            // trimmed and returned.
            using (var updater = new UpdaterDisposable("Wire", mepSystems.Count + 3))
            {
                foreach (var element in mepSystems)
                {
                    if (updater.Update())
                        break;
                    // Neighbours of the element's node in the full grid; computed for every
                    // element, including those skipped below.
                    var elementsNeighbour = superGrid.Select(element.Id).GetNeighbourElements();
                    // Only electrical circuit elements produce wires; any other element in the
                    // list is ignored.
                    if (element.IsCategoryElectricalCircuit())
                    {
                        var document = element.Document;
                        var electricalSystem = element as ElectricalSystem;
                        var electricalSystemType = electricalSystem.SystemType;

                        var isCircuitElectrical = false;
                        // Low-voltage types take the data strategy, power types go on to conductor
                        // routing, and any other type hits continue, which moves on to the next
                        // element in the foreach.
                        switch (electricalSystemType)
                        {
                            case ElectricalSystemType.Data:
                            case ElectricalSystemType.Telephone:
                            case ElectricalSystemType.Security:
                            case ElectricalSystemType.FireAlarm:
                            case ElectricalSystemType.NurseCall:
                            case ElectricalSystemType.Controls:
                            case ElectricalSystemType.Communication:
                                isCircuitElectrical = true;
                                break;
                            case ElectricalSystemType.PowerCircuit:
                            case ElectricalSystemType.PowerBalanced:
                            case ElectricalSystemType.PowerUnBalanced:
                                break;
                            default:
                                continue;
                        }

                        // Data-like systems fed from a panel are handled as a group; those without
                        // a panel get a single data wire below.
                        if (isCircuitElectrical)
                        {
                            // Ignore other type with basePanel
                            if (electricalSystem.BaseEquipment != null)
                            {
                                // Ignore case only first system for baseEquipment
                                var electricalSystemsPanel =
                                    mepSystems.OfType<ElectricalSystem>()
                                    .Where(e => electricalSystem.BaseEquipment?.Id == e.BaseEquipment?.Id
                                        && e.SystemType != ElectricalSystemType.PowerCircuit
                                        && e.SystemType != ElectricalSystemType.PowerBalanced
                                        && e.SystemType != ElectricalSystemType.PowerUnBalanced)
                                    .OrderBy(e => e.StartSlot).ToList();
                                // All non-power systems on the same panel in this batch, ordered
                                // by StartSlot. Only the one with the lowest slot continues and
                                // handles the whole group, so each panel's group is routed once.
                                // The current system always matches itself, so the list is never
                                // empty here.
                                var electricalSystemFirst = electricalSystemsPanel.FirstOrDefault();
                                if (electricalSystemFirst.Id != electricalSystem.Id)
                                    continue;

                                // Devide to Groups
                                foreach (var group in electricalSystemsPanel.GroupBy(e =>
                                {
                                    var shareGround = "";
                                    if (e.GetWireShareGround())
                                    {
                                        shareGround = e.WireTypeName() ?? "";
                                    }
                                    return shareGround;
                                }).ToList())
                                {
                                    var shareGround = group.Key;
                                    var list = group.ToList();

                                    // ShareGround false
                                    if (shareGround == "")
                                    {
                                        // Without shared ground, each system is routed separately
                                        // from its own neighbours.
                                        foreach (var electricalSystemItem in list)
                                        {
                                            var elementsNeighbourItem = superGrid.Select(electricalSystemItem.Id).GetNeighbourElements().ToList();
                                            CreateDataWireDefault(electricalSystemItem, elementsNeighbourItem, penaltyValue);
                                        }
                                        continue;
                                    }

                                    // Exist sharedGround
                                    {
                                        // With shared ground the systems are daisy-chained. The
                                        // first is routed normally. Each later one is routed
                                        // through its own neighbours plus the last neighbour of
                                        // the previous system, with the panel left out. For [S1,
                                        // S2, S3]: S1 runs to the panel, S2 joins S1's last
                                        // neighbour, and S3 joins S2's last neighbour.
                                        var electricalSystemNeighbour = list.FirstOrDefault();
                                        var elementsNeighbourItem = superGrid.Select(electricalSystemNeighbour.Id).GetNeighbourElements();
                                        CreateDataWireDefault(electricalSystemNeighbour, elementsNeighbourItem, penaltyValue);

                                        for (int i = 1; i < list.Count; i++)
                                        {
                                            var electricalSystemNeighbourA = list[i - 1];
                                            var electricalSystemNeighbourB = list[i];
                                            var elementsNeighbourA = superGrid.Select(electricalSystemNeighbourA.Id)
                                                .GetNeighbourElements().Where(e => e.Id != electricalSystem.BaseEquipment.Id).ToList();
                                            var elementsNeighbourB = superGrid.Select(electricalSystemNeighbourB.Id)
                                                .GetNeighbourElements().Where(e => e.Id != electricalSystem.BaseEquipment.Id).ToList();

                                            var elementNeighbourA = elementsNeighbourA.LastOrDefault();
                                            // This is the same list as elementsNeighbourB, not a
                                            // copy; it is a fresh list from ToList, so adding to
                                            // it does not affect the grid.
                                            var elementsNeighbourANEW = elementsNeighbourB;
                                            elementsNeighbourANEW.Add(elementNeighbourA);
                                            CreateDataWireDefault(electricalSystemNeighbourB, elementsNeighbourANEW, penaltyValue);
                                        }
                                    }
                                }

                                // The group is finished, so per-system handling is skipped for
                                // this element.
                                continue;
                            }

                            // ElectricalSystemType.Data
                            CreateDataWireDefault(electricalSystem, elementsNeighbour, penaltyValue);
                            continue;
                        }

                        // A circuit with zero runs gets one Null-type wire along its path, without
                        // splitting into conductors and without adding any penalty.
                        if (electricalSystem.RunsNumber == 0)
                        {
                            SuperWire superWire = new SuperWire(electricalSystem, SuperWireType.Null, 0);
                            superWire.AddElements(superGrid.PathElements(elementsNeighbour));
                            AddSuperWire(superWire);
                            continue;
                        }

                        var wireType = electricalSystem.GetWireType();
                        wireType.GroundLightingDevicesParameter();
                        wireType.GroundLightingFixturesParameter();
                        wireType.GroundElectricalFixturesParameter();
                        wireType.GroundElectricalEquipmentParameter();

                        var switchSystems = new List<Element>();
                        // Switch systems linked to this circuit, or an empty list when there are
                        // none.
                        if (dictionarySwitchSystems.TryGetValue(electricalSystem.Id, out var switchSystemsTry))
                        {
                            switchSystems = switchSystemsTry.OfType<Element>().ToList();
                        }

                        // Separate neighbour subsets decide which devices each conductor kind
                        // (ground, neutral, phase) must reach.
                        var elementsNeighbourT = FilterGroundElements(elementsNeighbour, electricalSystem);
                        var elementsNeighbourN = FilterNeutralElements(elementsNeighbour, electricalSystem);
                        var elementsNeighbourF = FilterPhaseElements(elementsNeighbour, electricalSystem);

                        // Update SuperGrid Penalty
                        UpdateSuperGridPenaltyStorageRoutes(superGrid, element);

                        // The full-grid path through all neighbours, plus every system in the
                        // batch, picks the nodes of a smaller grid. The phase, neutral and ground
                        // routes are then searched only inside that subgrid.
                        var path = superGrid.PathElements(elementsNeighbour).ToList();
                        path.AddRange(mepSystems);
                        var nodes = superGrid.GetTargetNodes(path);
                        var smallGrid = new SuperGrid(document, nodes);
                        // An exception while wiring one circuit is logged with its id and name,
                        // and the loop continues. Wires that were already added for that circuit
                        // stay in the scratch list.
                        try
                        {
                            AddWires(smallGrid, electricalSystem, switchSystems, elementsNeighbourT, elementsNeighbourN, elementsNeighbourF, penaltyValue);
                        }
                        catch (System.Exception)
                        {
                            Log.WriteLine($"{electricalSystem.Id} {electricalSystem.Name}");
                        }
                    }
                }

                updater.Update();

                updater.Update();
                // Trimming sees only wires built in this call, not those already in
                // SuperWireCollection.
                RemoveWiresSharedGround(GetSuperWireDictionary(AddSuperWireTemp));
            }
            return AddSuperWireTemp;
        }

        /// <summary>
        /// CreateDataWireDefault
        /// </summary>
        private void CreateDataWireDefault(ElectricalSystem electricalSystem, List<Element> elementsNeighbour, double penaltyValue)
        {
            // Update SuperGrid Penalty
            UpdateSuperGridPenaltyStorageRoutes(superGrid, electricalSystem);
            // Applies the element's stored route penalties first, so the data path respects
            // red/green routes. It then adds penaltyValue once to every element on the path, not
            // only to conduit and cable tray runs.
            var superWire = new SuperWire(electricalSystem, SuperWireType.Data, 0);
            var path = superGrid.PathElements(elementsNeighbour);
            superWire.AddElements(path);
            superGrid.AddPenalty(path, penaltyValue);
            AddSuperWire(superWire);
        }
        /// <summary>
        /// With the Conditional attribute, calls to this method are compiled away unless
        /// DEBUG_DISABLE is defined.
        /// </summary>
        [Conditional("DEBUG_DISABLE")]
        private void DebugAddNullWire(MEPSystem system, IList<Element> path)
        {
            var superWire = new SuperWire(system, SuperWireType.Null, 0);
            superWire.AddElements(path);
            AddSuperWire(superWire);
        }
        private void UpdateSuperGridPenaltyStorageRoutes(SuperGrid superGrid, Element element)
        {
            // Each call first removes the previous element's red/green temporary penalties and
            // then applies the current element's, so stored routes never accumulate across
            // circuits.
            var document = element.Document;
            var storageSystem = new StorageElectricalSystemRoutesService();
            var redValue = SuperWires.RedPenalty;
            var greenValue = SuperWires.GreenPenalty;

            superGrid.ClearPenaltyTemp(penaltyElementIds);
            penaltyElementIds.Clear();
            // Elements with no stored route keep no red/green penalty at all after the clear
            // above.
            if (storageSystem.Contain(element))
            {
                var red = storageSystem.RedLoad(element);
                var green = storageSystem.GreenLoad(element);
                penaltyElementIds.AddRange(red);
                penaltyElementIds.AddRange(green);
                superGrid.AddPenaltyTemp(red, redValue);
                superGrid.AddPenaltyTemp(green, greenValue);
            }
        }

        /// <summary>
        /// Elements that the ground conductor must reach.
        /// </summary>
        private IList<Element> FilterGroundElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();
            return elementsNeighbour
                .Where(i =>
                {
                    // A family-level ground setting wins over the category rules whenever
                    // HasGround finds one.
                    if (familySwitchService.HasGround(i, out var groundTry))
                    {
                        return groundTry;
                    }

                    // Lighting devices, lighting fixtures, electrical fixtures and equipment are
                    // dropped when the wire type's ground flag for that category is off. Elements
                    // of any other category always stay.
                    if (i.IsCategoryLightingDevices()) { if (!groundLightingDevices) return false; }
                    else if (i.IsCategoryLightingFixtures()) { if (!groundLightingFixtures) return false; }
                    else if (i.IsCategoryElectricalFixtures()) { if (!groundElectricalFixtures) return false; }
                    else if (i.IsCategoryElectricalEquipment()) { if (!groundElectricalEquipment) return false; }
                    return true;
                }).ToList();
        }
        /// <summary>
        /// Elements that the phase conductors must reach, with a family-level phase setting taking
        /// precedence.
        /// </summary>
        private IList<Element> FilterPhaseElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();
            return elementsNeighbour
                .Where(i =>
                {
                    if (familySwitchService.HasPhase(i, out var phaseTry))
                    {
                        return phaseTry;
                    }

                    // Electrical fixtures count only when they have an electrical connector with
                    // apparent load.
                    if (i.IsCategoryElectricalFixtures())
                    {
                        return i.HasConnectorElectricalWithApparetLoad();
                    }
                    else if (i.IsCategoryLightingFixtures())
                    {
                        // Lighting fixtures controlled by a lighting switch element are left off
                        // the phase path.
                        return i.GetLightingSwitchElement() == null;
                    }
                    else if (i.IsCategoryLightingDevices())
                    {
                        // Lighting Sensor
                        if (i.HasConnectorElectricalWithApparetLoad())
                        {
                            // Lighting devices with an apparent-load connector are treated as
                            // sensors and included. Devices with no connectors are excluded when
                            // their switch element is an MEPSystem; all other devices are
                            // included.
                            return true;
                        }
                        // No connector with other MEP system
                        else if (!i.GetConnectorElements().Any())
                        {
                            if (i.GetLightingSwitchElement() is MEPSystem) return false;
                        }
                    }
                    return true;
                }).ToList();
        }
        /// <summary>
        /// Elements that the neutral conductor must reach, with a family-level neutral setting
        /// taking precedence.
        /// </summary>
        private IList<Element> FilterNeutralElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();
            return elementsNeighbour
                .Where(i =>
                {
                    if (familySwitchService.HasNeutral(i, out var neutralTry))
                    {
                        return neutralTry;
                    }

                    // Electrical fixtures follow the same apparent-load rule as for phase.
                    // Lighting fixtures fall through the empty branch and are always included.
                    if (i.IsCategoryElectricalFixtures())
                    {
                        return i.HasConnectorElectricalWithApparetLoad();
                    }
                    else if (i.IsCategoryLightingFixtures())
                    {

                    }
                    else if (i.IsCategoryLightingDevices())
                    {
                        // Lighting Sensor
                        if (i.HasConnectorElectricalWithApparetLoad())
                        {
                            // For lighting devices, sensors are included. Devices with any
                            // connector elements, or whose switch element is an MEPSystem, are
                            // excluded; the rest are included.
                            return true;
                        }
                        // Exist connector with other MEP system
                        else if (i.GetConnectorElements().Any())
                        {
                            return false;
                        }
                        else if (i.GetLightingSwitchElement() is MEPSystem) return false;
                    }
                    return true;
                }).ToList();
        }
        /// <summary>
        /// AddWires from SuperGrid
        /// </summary>
        private void AddWires(
            SuperGrid smallGrid,
            ElectricalSystem electricalSystem,
            IList<Element> switchSystems,
            IList<Element> elementsNeighbourNoT,
            IList<Element> elementsNeighbourNoN,
            IList<Element> elementsNeighbourNoF,
            double penaltyValue
            )
        {
            // Each conductor path is found in the subgrid. The distinct first-run ids of its
            // conduit and cable tray elements collect the runs that are penalised at the end.
            var pathF = smallGrid.PathElements(elementsNeighbourNoF);
            var listF = pathF.Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId()).Distinct().ToList();

            var pathN = smallGrid.PathElements(elementsNeighbourNoN);
            var listN = pathN.Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId()).Distinct().ToList();

            var pathT = smallGrid.PathElements(elementsNeighbourNoT);
            var listT = pathT.Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId()).Distinct().ToList();

            // Wires are created before any penalty changes, so the circuit's own load does not
            // bend its own routes.
            AddWiresElectricalFNT(electricalSystem, pathF, pathN, pathT);

            // Add penalty to switch neighbourElements
            var list2 = smallGrid.Nodes.Select(e => e.Element.Id).ToList();
            var penalty = -1;
            superGrid.AddPenaltyTemp(list2, penalty);
            foreach (var switchSystem in switchSystems)
            {
                // Update SuperGrid Penalty
                UpdateSuperGridPenaltyStorageRoutes(superGrid, switchSystem);

                AddWireSwitchSystem(superGrid, switchSystem);
            }
            superGrid.ClearPenaltyTemp(list2);

            // Permanent penalties scale with conductor counts and are applied only after the
            // switch wiring. For example, with 2 hot conductors and penaltyValue 0.1, each run in
            // listF gains 0.2.
            superGrid.AddPenalty(listF, penaltyValue * electricalSystem.HotConductorsNumber);
            superGrid.AddPenalty(listN, penaltyValue * electricalSystem.GetNeutralConductorsNumber());
            superGrid.AddPenalty(listT, penaltyValue * electricalSystem.GroundConductorsNumber);
        }

        private void AddWiresElectricalFNT(ElectricalSystem electricalSystem, IList<Element> pathF, IList<Element> pathN, IList<Element> pathT)
        {
            // Wire Label
            var phase = new ElectricalSystemPhaseService();
            // One Hot wire is created per entry of PhaseNumber. The label indexes RevitPhaseLabel
            // by that entry's phase number, while the wire index is the loop position.
            var phaseLabel = phase.RevitPhaseLabel();
            var phaseInfo = phase.PhaseNumber(electricalSystem);
            for (int i = 0; i < phaseInfo.Count; i++)
            {
                var superWire = new SuperWire(electricalSystem, SuperWireType.Hot, i);
                superWire.PhaseLabel += phaseLabel[phaseInfo[i]];
                superWire.AddElements(pathF);
                AddSuperWire(superWire);
            }

            // Neutral
            {
                // At most one neutral wire is created, even when the system has several neutral
                // conductors.
                var numNeutral = electricalSystem.GetNeutralConductorsNumber() > 0 ? 1 : 0;
                for (int i = 0; i < numNeutral; i++)
                {
                    var superWire = new SuperWire(electricalSystem, SuperWireType.Neutral, 0);
                    superWire.AddElements(pathN);
                    AddSuperWire(superWire);
                }
            }

            // Ground
            {
                // At most one ground wire is created, whatever GroundConductorsNumber is.
                var numGround = electricalSystem.GroundConductorsNumber > 0 ? 1 : 0;
                for (int i = 0; i < numGround; i++)
                {
                    var superWire = new SuperWire(electricalSystem, SuperWireType.Ground, 0);
                    superWire.AddElements(pathT);
                    AddSuperWire(superWire);
                }
            }
        }

        private void AddWireSwitchSystem(SuperGrid grid, Element switchSystem)
        {
            // Only switch systems produce wires; any other element is ignored.
            if (switchSystem.IsCategorySwitchSystem())
            {
                var mepSystem = switchSystem as MEPSystem;
                var elementsNeighbourByDefault = grid.Select(switchSystem.Id).GetNeighbourElements();
                var path = grid.PathElements(elementsNeighbourByDefault);
                // The subgrid is built from the route through all of the switch system's
                // neighbours, and every switch leg is searched inside it.
                var nodes = superGrid.GetTargetNodes(path);
                var smallGrid = new SuperGrid(superGrid.Document, nodes);
                var elementsNeighbour = elementsNeighbourByDefault
                    .Where(i => i.IsCategoryLightingDevices())
                    .ToList();
                var elementsNeighbourLightingFixtures = elementsNeighbourByDefault
                    .Where(i => i.IsCategoryLightingFixtures())
                    .ToList();
                // Lighting devices with an apparent-load connector are treated as sensors; the
                // remaining devices are the switches.
                var elementLightingSensorDevices = elementsNeighbour
                    .Where(i => i.HasConnectorElectricalWithApparetLoad())
                    .ToList();
                var elementsNeighbourLighting = elementsNeighbour
                    .Where(i => !elementLightingSensorDevices.Contains(i))
                    .ToList();

                var elementsNeighbourReturnSwitch = elementsNeighbourLightingFixtures
                    .Where(i => familySwitchService.IsRelay(i))
                    .ToList();


                // Only if exist any Lighting elements
                if (!elementsNeighbourLightingFixtures.Any()) return;

                // Relay case: for each return count it makes one Return wire over the fixtures,
                // and one Return or Command wire over the relay fixtures plus all lighting
                // devices.
                if (elementsNeighbourReturnSwitch.Any())
                {
                    var total = elementsNeighbourLightingFixtures.ToList();
                    var totalReturn = elementsNeighbourReturnSwitch.ToList();
                    totalReturn.AddRange(elementsNeighbour);
                    var type = GetReturnOrCommand(totalReturn);
                    var returnNumber = this.GetReturnNumber(mepSystem, totalReturn);
                    var pathRR1 = smallGrid.PathElements(total);
                    var pathRR2 = smallGrid.PathElements(totalReturn);
                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWireReturn = new SuperWire(switchSystem, SuperWireType.Return, 0);
                        superWireReturn.AddElements(pathRR1);
                        AddSuperWire(superWireReturn);

                        var superWireCommand = new SuperWire(switchSystem, type, 0);
                        superWireCommand.AddElements(pathRR2);
                        AddSuperWire(superWireCommand);
                    }
                    return;
                }

                // Sensor-only case, with no ordinary switch: return or command wires run over the
                // fixtures plus the sensors. This case does not return, but the switch block below
                // is then skipped because there are no switches.
                if (elementLightingSensorDevices.Any() && !elementsNeighbourLighting.Any())
                {
                    var total = elementsNeighbourLightingFixtures.ToList();
                    total.AddRange(elementLightingSensorDevices);
                    var returnNumber = this.GetReturnNumber(mepSystem, total);
                    var type = GetReturnOrCommand(total);
                    var pathRR1 = smallGrid.PathElements(total);
                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWire = new SuperWire(switchSystem, type, 0);
                        superWire.AddElements(pathRR1);
                        AddSuperWire(superWire);
                    }
                }

                if (elementsNeighbourLighting.Any())
                {
                    var firstSwitch = elementsNeighbourLighting.First();
                    var baseSwitchLocation = firstSwitch.GetLocation();
                    // Switches are sorted by distance from the first switch, then re-ranked stably
                    // with the first switch ahead of 4-way switches ahead of the rest. For
                    // example, S0 first, S1 at 3 m, S2 4-way at 1 m, S3 at 2 m gives S0, S2, S3,
                    // S1.
                    var elementsNeighbourLightingSort = elementsNeighbourLighting
                        .OrderBy(i => i.GetLocation().DistanceTo(baseSwitchLocation))
                        .ToList();

                    elementsNeighbourLightingSort = elementsNeighbourLightingSort
                        .OrderByDescending(i => i == firstSwitch ? 10 : (familySwitchService.Is4Way(i) ? 5 : 0))
                        .ToList();

                    var total = elementsNeighbourLightingFixtures.ToList();
                    // Only the last switch in that order is linked to the fixtures and sensors by
                    // the return or command wires.
                    var last = elementsNeighbourLightingSort.Last();
                    total.Add(last);
                    total.AddRange(elementLightingSensorDevices);
                    var returnNumber = this.GetReturnNumber(mepSystem, total);
                    var type = GetReturnOrCommand(total);
                    var pathRR = smallGrid.PathElements(total);

                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWire = new SuperWire(switchSystem, type, 0);
                        superWire.AddElements(pathRR);
                        AddSuperWire(superWire);
                    }

                    // Each consecutive pair of switches gets two Parallel wires per return count.
                    // Three switches with returnNumber 1 give 4 Parallel wires.
                    for (int i = 1; i < elementsNeighbourLightingSort.Count; i++)
                    {
                        var elementA = elementsNeighbourLightingSort[i - 1];
                        var elementB = elementsNeighbourLightingSort[i];

                        var smallList = new List<Element>() { elementA, elementB };
                        var pathParallel = smallGrid.PathElements(smallList);
                        for (int j = 0; j < returnNumber; j++)
                        {
                            var superWire = new SuperWire(switchSystem, SuperWireType.Parallel, 0);
                            superWire.AddElements(pathParallel);
                            AddSuperWire(superWire);

                            var superWireB = new SuperWire(switchSystem, SuperWireType.Parallel, 0);
                            superWireB.AddElements(pathParallel);
                            AddSuperWire(superWireB);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Starts at 1, takes the hot conductor count of the switch's parent electrical system when
        /// there is one, and lets a family-level return count override both.
        /// </summary>
        private int GetReturnNumber(MEPSystem mepSystem, IEnumerable<Element> elements)
        {
            int returnNumber = 1;
            var baseElectricalSystem = mepSystem.GetMEPSystemToElectricalSystem();
            if (baseElectricalSystem != null)
            {
                returnNumber = baseElectricalSystem.HotConductorsNumber;
            }

            if (familySwitchService.HasReturn(elements, out var returnNumberTry))
            {
                returnNumber = returnNumberTry;
            }

            return returnNumber;
        }

        /// <summary>
        /// Return is the default. It becomes Command only when a family defines the command setting
        /// and it is true.
        /// </summary>
        private SuperWireType GetReturnOrCommand(IEnumerable<Element> elements)
        {
            var type = SuperWireType.Return;
            if (familySwitchService.HasCommand(elements, out var command))
            {
                if (command)
                {
                    type = SuperWireType.Command;
                }
            }
            return type;
        }

        /// <summary>
        /// Creates one wire of the given type per hot conductor of the switch's parent system (1
        /// when there is none), all along the same path.
        /// </summary>
        private void AddSwitchWire(Element switchSystem, IList<Element> pathR, SuperWireType superWireType)
        {
            var mepSystem = switchSystem as MEPSystem;
            int returnNumber = 1;
            var baseElectricalSystem = mepSystem.GetMEPSystemToElectricalSystem();
            if (baseElectricalSystem != null)
            {
                returnNumber = baseElectricalSystem.HotConductorsNumber;
            }
            for (int i = 0; i < returnNumber; i++)
            {
                var superWire = new SuperWire(switchSystem, superWireType, 0);
                superWire.AddElements(pathR);
                AddSuperWire(superWire);
            }
        }

        /// <summary>
        /// Add <see cref="SuperWire"/> to the capture
        /// </summary>
        /// <param name="superWire"></param>
        public void AddSuperWire(SuperWire superWire)
        {
            // Wires without a system or without any element are silently dropped. Accepted wires
            // go to the scratch list, not to SuperWireCollection.
            if (superWire.ElectricalSystem != null && superWire.Length() >= 0 && superWire.ElementIds.Count > 0)
            {
                AddSuperWireTemp.Add(superWire);
            }
        }

        /// <summary>
        /// Maps each element id to the wires passing through it. A wire is listed at most once per
        /// element, even when its id list repeats the element.
        /// </summary>
        private Dictionary<ElementId, List<SuperWire>> GetSuperWireDictionary(IEnumerable<SuperWire> superWireCollection)
        {
            var dictionary = new Dictionary<ElementId, List<SuperWire>>();
            foreach (var superWire in superWireCollection)
            {
                foreach (var elementId in superWire.ElementIds)
                {
                    if (dictionary.ContainsKey(elementId))
                    {
                        var list = dictionary[elementId];
                        if (!list.Contains(superWire))
                            list.Add(superWire);
                    }
                    else
                    {
                        var list = new List<SuperWire>();
                        list.Add(superWire);
                        dictionary.Add(elementId, list);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Dictionary&lt;<see cref="ElementId"/>, List&lt;<see cref="SuperWire"/>>>
        /// </summary>
        public Dictionary<ElementId, List<SuperWire>> Dictionary()
        {
            // Indexes the published collection, which includes wires from every earlier
            // calculation and update.
            return GetSuperWireDictionary(SuperWireCollection);
        }

        /// <summary>
        /// For each element crossed by more than one non-Null ground wire of share-ground systems,
        /// only one keeps the element. The others lose it from their ElementIds, so shared ground
        /// appears once per element.
        /// </summary>
        private void RemoveWiresSharedGround(Dictionary<ElementId, List<SuperWire>> internalDictionary)
        {
            foreach (var keyValue in internalDictionary.ToList())
            {
                var elementId = keyValue.Key;
                var list = keyValue.Value.ToList()
                    .Where(w => w.IsTypeNull() == false).ToList()
                    .Where(w => w.IsTypeGround() && w.ElectricalSystem.GetWireShareGround()).ToList();
                if (list.Count > 1)
                {
                    // The second OrderByDescending re-sorts stably. The keeper is therefore the
                    // wire with the highest SizeNameCompare, with ties going to the highest start
                    // slot; all other wires are trimmed.
                    foreach (var remove in list.OrderByDescending(w => w.GetStartSlot()).OrderByDescending(w => w.SizeNameCompare()).Skip(1))
                    {
                        // This changes the wire's own element list; the dictionary lists being
                        // iterated are not changed.
                        remove.ElementIds.Remove(elementId);
                    }
                }
            }
        }
    }
}

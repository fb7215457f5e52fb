/*
 * Builds and refreshes wire runs (SuperWire objects) for Revit electrical circuits by routing them
 * through a SuperGrid of elements. CalculateWires and both UpdateSuperWire overloads call
 * CalculateMepSystem. It walks the given systems and branches on ElectricalSystemType into
 * data-wire, dry-circuit or hot/neutral/ground routing. Results are collected in a scratch list
 * through AddSuperWire, and shared ground wires are pruned in ConflictsRemove. Routing is steered
 * by penalties on the grid: temporary ones set and cleared around each route by ClearObstruction
 * and CalculateWidth, and others added with AddPenalty after a route is built. Results are merged
 * into SuperWireCollection, updating existing wires that are Similar and appending the rest.
 */
namespace zalrator.WireInConduit {
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using global::App.ConnectorTools;
    using zalrator.WireInConduit.Revit.Extensions;
    using zalrator.WireInConduit.Revit.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using StringTable = global::Resources.StringTable;
    /// <summary>
    /// Owns the published SuperWireCollection plus two scratch lists that are reused across calls,
    /// so calculations on one instance must not run at the same time.
    /// </summary>
    public class SuperWires {
        public ObservableCollection<SuperWire> SuperWireCollection { get => superWireCollection; set => superWireCollection = value; }

        /// <summary>
        /// Every route is computed on this grid. Document and GetNodes read through it, and the
        /// penalties set by this class land on it.
        /// </summary>
        private SuperGrid superGrid;
        private readonly SwitchSystemService switchSystemService;
        private readonly FamilyParameterFindSwitchFactory familyParameterFindSwitchFactory;

        /// <summary>
        /// Base penalty per conductor and the default for CalculateMepSystem. CalculateWidth
        /// multiplies it by each conductor count, so a circuit with 3 hot conductors adds 0.1 × 3 =
        /// 0.3 to the ids on its hot path.
        /// </summary>
        private const double PENALTY_TEMP_TARGET = 0.1d;
        /// <summary>
        /// Temporary penalty that ClearObstruction puts on an element's red-load ids.
        /// </summary>
        private const double MAX_RENAGADE = 1e9;
        /// <summary>
        /// Negative temporary penalty that ClearObstruction puts on an element's green-load ids.
        /// </summary>
        private const double GREENLOAD_RENAGADE = -1e6;

        private ObservableCollection<SuperWire> superWireCollection = new ObservableCollection<SuperWire>();
        /// <summary>
        /// Ids given temporary penalties by the latest ClearObstruction call. The next call clears
        /// them first, so at most one element's red and green loads are active at a time.
        /// </summary>
        private List<ElementId> _clearPenaltyTempIds = new List<ElementId>();
        /// <summary>
        /// Scratch result of CalculateMepSystem. It is cleared when that method starts, filled by
        /// AddSuperWire and returned as the same list object, so callers must consume it before the
        /// next calculation.
        /// </summary>
        private List<SuperWire> _calculateSuperwires = new List<SuperWire>();

        public SuperWires(SuperGrid superGrid) {
            this.superGrid = superGrid;
            this.switchSystemService = new SwitchSystemService();
            this.familyParameterFindSwitchFactory = new FamilyParameterFindSwitchFactory();
        }

        public Document Document => this.superGrid.Document;
        internal List<SuperNode> GetNodes() => this.superGrid.Nodes;

        /// <summary>
        /// Recomputes wires for the circuits behind the given wires and merges the results. With
        /// updatePanel set, every existing wire fed from the same base equipment as any input wire
        /// is recomputed; otherwise only wires on the same electrical systems are. Returns true
        /// only when at least one existing wire was updated; wires that are only appended leave it
        /// false. Null or empty input returns false without doing any work.
        /// </summary>
        public bool UpdateSuperWire(IEnumerable<SuperWire> superWire, bool updatePanel = true) {
            if (superWire == null)
                return false;
            if (superWire.Any() is false)
                return false;

            var stopwatch = Stopwatch.StartNew();

            // Base equipment ids of the input wires. Wires whose system is not an MEPSystem or has
            // no base equipment drop out through OfType. The query is lazy, so it runs again on
            // each ValidateSuperWire call.
            var panelIds = superWire.Select(e => (e.ElectricalSystem as MEPSystem)?.BaseEquipment?.Id)
                .OfType<ElementId>().Distinct(); // Distinct with Equals and HashCode

            bool ValidateSuperWire(SuperWire e) => updatePanel ?
                panelIds.Any(panelId => (e.ElectricalSystem as MEPSystem)?.BaseEquipment?.Id == panelId) :
                superWire.Any(s => e.ElectricalSystem?.Id == s.ElectricalSystem?.Id);

            // Lazy filter over the live collection. It is evaluated again on each enumeration, so
            // wires appended in the loop below are seen by later Similar checks.
            var superWireCollection = this.SuperWireCollection.Where(ValidateSuperWire);

            // Keeps one circuit per distinct element id, since several wires of one circuit (hot,
            // neutral, ground) share the same Circuit.
            var elements = superWireCollection
                .Select(e => e.Circuit)
                .GroupBy(e => e.Id).ToDictionary(g => g.Key, g => g.FirstOrDefault());

            var mepSystems = CalculateMepSystem(elements.Values.ToList());

            bool any = false;

            foreach (var item in mepSystems)
            {
                // ToList finishes enumerating the collection before any Add below, so the
                // collection is never changed while it is being enumerated.
                var similars = superWireCollection.Where(e => e.Similar(item)).ToList();
                if (similars.Any())
                {
                    foreach (var similar in similars)
                    {
                        similar.Update(item);
                        any = true;
                    }
                }
                else
                {
                    // A computed wire with no Similar counterpart is appended as a new wire.
                    this.SuperWireCollection.Add(item);
                }
            }

            stopwatch.Stop();

            return any;
        }

        /// <summary>
        /// Recomputes a single wire's electrical system and merges the results into the existing
        /// wires of that system. The return value follows the same rule as the other overload, and
        /// null input returns false.
        /// </summary>
        public bool UpdateSuperWire(SuperWire superWire) {
            bool any = false;
            if (superWire == null)
                return any;

            var targetSystem = superWire.ElectricalSystem;

            var superWireCollection = this.SuperWireCollection.Where(e => (targetSystem as MEPSystem)?.Id == (e.ElectricalSystem as MEPSystem)?.Id);

            // The wire's own elements carry a temporary penalty of -1 while it is recomputed; it
            // is cleared after the merge.
            this.superGrid.AddPenaltyTemp(superWire.ElementIds, -1d);

            var mepSystems = CalculateMepSystem(new List<Element>() { targetSystem });
            foreach (var item in mepSystems)
            {
                var similars = superWireCollection.Where(e => e.Similar(item)).ToList();
                if (similars.Any())
                {
                    foreach (var similar in similars)
                    {
                        similar.Update(item);
                        any = true;
                    }
                }
                else
                {
                    this.SuperWireCollection.Add(item);
                }
            }

            this.superGrid.ClearPenaltyTemp(superWire.ElementIds);

            return any;
        }

        /// <summary>
        /// Computes wires for the given systems with the default per-conductor penalty and appends
        /// all of them, without Similar matching against existing wires.
        /// </summary>
        public void CalculateWires(IList<Element> mepSystems) {
            var penaltyTarget = PENALTY_TEMP_TARGET;
            var mepCircuits = CalculateMepSystem(mepSystems, penaltyTarget);
            foreach (var item in mepCircuits)
            {
                this.SuperWireCollection.Add(item);
            }
        }

        private IList<SuperWire> CalculateMepSystem(IList<Element> mepSystemQuery, double penaltyTarget = PENALTY_TEMP_TARGET) {
            // Resetting the shared scratch list also empties the list that the previous call
            // returned.
            this._calculateSuperwires.Clear();

            // Maps an electrical system id to a collection whose Element entries become
            // elementsPath for that power circuit below.
            var electricalSystemWithSwitchSystems = switchSystemService.SelectElectricalSystemIdWithSwitchSystems(this.superGrid.Document);

            // Uses one step per system and two more after the loop.
            using var progress = new ProgressDialog(StringTable.Text105(), mepSystemQuery.Count + 3, true);
            foreach (var mepSystem in mepSystemQuery)
            {
                // When Step reports true, the remaining systems are skipped, but wires already
                // collected are still conflict-pruned and returned.
                if (progress.Step())
                    break;

                // Neighbour elements of the system in the grid; they are the endpoints that both
                // branches below route between.
                var elementNeighbours = this.superGrid.Select(mepSystem.Id).GetNeighbourElements();
                if (CategoryChecks.IsCategoryTen(mepSystem))
                {
                    var electricalSystem = mepSystem as ElectricalSystem;
                    // UndefinedSystemType is skipped, the low-voltage types build Data wires, the
                    // three power types build Null or hot/neutral/ground wires, and any other type
                    // adds nothing.
                    switch (electricalSystem.SystemType)
                    {
                        case ElectricalSystemType.UndefinedSystemType:
                            continue;
                        case ElectricalSystemType.Data:
                        case ElectricalSystemType.Telephone:
                        case ElectricalSystemType.Security:
                        case ElectricalSystemType.FireAlarm:
                        case ElectricalSystemType.NurseCall:
                        case ElectricalSystemType.Controls:
                        case ElectricalSystemType.Communication:

                            // Create Data Circuit for circuit with baseEquipment
                            if (electricalSystem.BaseEquipment is not null)
                            {
                                // All non-power circuits in this query on the same base equipment,
                                // ordered by StartSlot. The list always includes the current
                                // system (same base equipment, not a power type), so
                                // FirstOrDefault is never null here.
                                var circuits = mepSystemQuery.OfType<ElectricalSystem>()
                                  .Where(e => e.BaseEquipment?.Id == electricalSystem.BaseEquipment?.Id
                                      && e.SystemType != ElectricalSystemType.PowerCircuit
                                      && e.SystemType != ElectricalSystemType.PowerBalanced
                                      && e.SystemType != ElectricalSystemType.PowerUnBalanced)
                                  .OrderBy(e => e.StartSlot).ToList();

                                // Only the circuit with the lowest StartSlot handles the whole
                                // group. For example, data circuits in slots 5, 2 and 9 are all
                                // routed when the loop reaches slot 2, and the other two skip
                                // here.
                                if (circuits.FirstOrDefault().Id != electricalSystem.Id)
                                    continue;

                                // Groups the circuits by wire type name; circuits with an invalid
                                // wire type or a null name fall into the Text9 group.
                                foreach (var circuitGroup in circuits.GroupBy(e => ElectricalSystemExtensions.IsWireTypeValid(e) ? ElectricalSystemExtensions.GetWireTypeNameOrEmpty(e) ?? StringTable.Text9() : StringTable.Text9()).ToList())
                                {
                                    var panel = circuitGroup.Key;
                                    var circuitGroupList = circuitGroup.ToList();

                                    // Circuits in the Text9 group are routed independently, each
                                    // from its own neighbours.
                                    if (panel == StringTable.Text9())
                                    {
                                        foreach (var circuit in circuitGroupList)
                                        {
                                            var elements = this.superGrid.Select(circuit.Id).GetNeighbourElements().ToList();
                                            this.CalculateDataWire(circuit, elements, penaltyTarget);
                                        }
                                    }
                                    else
                                    {
                                        // Circuits that share a wire type are chained. The first
                                        // is routed from its neighbours; each later circuit is
                                        // routed from its own neighbours plus the last neighbour
                                        // of the previous circuit, with the base equipment removed
                                        // from both lists.
                                        var circuit = circuitGroupList.FirstOrDefault();
                                        var elements = this.superGrid.Select(circuit.Id).GetNeighbourElements();
                                        this.CalculateDataWire(circuit, elements, penaltyTarget);
                                        for (int i = 1; i < circuitGroupList.Count; i++)
                                        {
                                            var circuit0 = circuitGroupList[i - 1];
                                            var circuit1 = circuitGroupList[i];

                                            var element0 = this.superGrid.Select(circuit0.Id).GetNeighbourElements().Where(e => e.Id != electricalSystem.BaseEquipment.Id).ToList();
                                            var element1 = this.superGrid.Select(circuit1.Id).GetNeighbourElements().Where(e => e.Id != electricalSystem.BaseEquipment.Id).ToList();
                                            var last = element0.LastOrDefault();
                                            var elementsData = circuit1;
                                            var elementsLast = element1;
                                            elementsLast.Add(last);
                                            this.CalculateDataWire(elementsData, elementsLast, penaltyTarget);
                                        }
                                    }
                                }
                                // The group is finished, so the current circuit's neighbours are
                                // not routed again below.
                                continue;
                            }

                            // A circuit with no base equipment gets one Data wire over the path to
                            // its neighbours.
                            this.CalculateDataWire(electricalSystem, elementNeighbours, penaltyTarget);
                            continue;
                        case ElectricalSystemType.PowerCircuit:
                        case ElectricalSystemType.PowerBalanced:
                        case ElectricalSystemType.PowerUnBalanced:
                            {
                                // Create Dry circuit for circuit without RunsNumber
                                if (electricalSystem.RunsNumber == 0)
                                {
                                    // A circuit whose RunsNumber is 0 gets a single Null-type wire
                                    // over the path to its neighbours and no conductors.
                                    SuperWire data = new SuperWire(electricalSystem, SuperWireType.Null);
                                    data.AddElements(this.superGrid.PathElements(elementNeighbours));
                                    AddSuperWire(data);
                                    break;
                                }

                                var wireType = electricalSystem.GetWireType();

                                var GroundLightingDevices = wireType.GroundLightingDevicesParameter();
                                var GroundLightingFixtures = wireType.GroundLightingFixturesParameter();
                                var GroundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
                                var GroundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

                                var elements = new List<Element>();
                                // Stays empty when the map has no entry for this circuit. It is
                                // passed to CalculateWidth as elementsPath, which runs
                                // MethodEndWithMEPSystemTarget once per entry.
                                if (electricalSystemWithSwitchSystems.TryGetValue(electricalSystem.Id, out var targetElectricalSystem))
                                {
                                    elements = targetElectricalSystem.OfType<Element>().ToList();
                                }

                                // Splits the neighbours three ways: CalculateCircuit picks those
                                // that get a ground, CalculateSwitch those passing IsPower, and
                                // CalculateCommand those passing IsReturn.
                                var circuits = this.CalculateCircuit(elementNeighbours, electricalSystem);
                                var elementsSwitch = this.CalculateSwitch(elementNeighbours, electricalSystem);
                                var elementsCommand = this.CalculateCommand(elementNeighbours, electricalSystem);

                                // Resets the temporary penalties left by the previous element and
                                // applies this circuit's red and green loads before any path is
                                // built.
                                ClearObstruction(this.superGrid, mepSystem);

                                var elementsPaths = this.superGrid.PathElements(elementNeighbours).ToList();
                                // The paths to the neighbours plus every system in the query form
                                // the target set. GetTargetNodes turns it into the nodes of a
                                // smaller grid that CalculateWidth routes on.
                                elementsPaths.AddRange(mepSystemQuery);

                                var nodes = this.superGrid.GetTargetNodes(elementsPaths);

                                var superGridTargets = new SuperGrid(mepSystem.Document, nodes);

                                try
                                {
                                    // Positional binding: elements goes to elementsPath, circuits
                                    // to elementsCircuits, elementsCommand to the elementsSwitch
                                    // parameter and elementsSwitch to the elementsCommand
                                    // parameter.
                                    this.CalculateWidth(superGridTargets, electricalSystem, elements,
                                        circuits, elementsCommand, elementsSwitch, penaltyTarget: penaltyTarget);
                                }
                                catch (System.Exception)
                                {
                                    Log.WriteLine($"{electricalSystem.Id}{StringTable.Text30()}{electricalSystem.Name}");
                                }

                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            progress.Step();
            progress.Step();

            // Conflict pruning runs once over everything collected during this call.
            this.ConflictsRemove(this.ElementsPerWire(this._calculateSuperwires));

            return this._calculateSuperwires;
        }

        /// <summary>
        /// Routes one Data wire for a circuit through the given elements.
        /// </summary>
        private void CalculateDataWire(ElectricalSystem elec, List<Element> CircuitNeightElements, double penaltyTarget) {
            ClearObstruction(this.superGrid, elec);

            var data = new SuperWire(elec, SuperWireType.Data);

            var pathElements = this.superGrid.PathElements(CircuitNeightElements);

            data.AddElements(pathElements);
            // Adds penaltyTarget through AddPenalty on the elements just used, before the next
            // circuit in the loop is routed.
            this.superGrid.AddPenalty(pathElements, penaltyTarget);

            // A wire with an empty path is dropped by AddSuperWire.
            this.AddSuperWire(data);
        }

        /// <summary>
        /// Swaps the temporary penalties. It undoes the set recorded by the previous call, then, if
        /// route storage has data for the element, gives its red-load ids +1e9 and its green-load
        /// ids -1e6 and records them for the next call. With no stored routes, only the clearing
        /// happens.
        /// </summary>
        private void ClearObstruction(SuperGrid superGrid, Element element) {
            _ = element.Document;

            StorageElectricalSystemRoutesService storageRoutes = new StorageElectricalSystemRoutesService();
            double MaxPenalty = MAX_RENAGADE;
            double MinPenalty = GREENLOAD_RENAGADE;

            // Clear Elements
            superGrid.ClearPenaltyTemp(_clearPenaltyTempIds);
            _clearPenaltyTempIds.Clear();
            if (storageRoutes.Contain(element))
            {
                // Add Penalty
                IList<ElementId> redLoad = storageRoutes.RedLoad(element);
                IList<ElementId> greenLoad = storageRoutes.GreenLoad(element);
                this._clearPenaltyTempIds.AddRange(redLoad);
                this._clearPenaltyTempIds.AddRange(greenLoad);
                superGrid.AddPenaltyTemp(redLoad, MaxPenalty);
                superGrid.AddPenaltyTemp(greenLoad, MinPenalty);
            }
        }

        /// <summary>
        /// Returns the neighbours that get the ground conductor. A family parameter read by
        /// HasGround decides first. Otherwise an element in category Eight, Seven, Six or Five is
        /// dropped only when the wire type's matching ground flag is false, and elements in other
        /// categories are kept. For example, a category Seven element without the parameter, on a
        /// wire type whose GroundLightingFixtures is false, is excluded.
        /// </summary>
        private IList<Element> CalculateCircuit(IEnumerable<Element> elementsCircuits, ElectricalSystem electricalSystem) {
            var wireType = electricalSystem.GetWireType();
            var GroundLightingDevices = wireType.GroundLightingDevicesParameter();
            var GroundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var GroundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var GroundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            IList<Element> elementsPower = elementsCircuits.Where((element) =>
            {
                bool has = this.familyParameterFindSwitchFactory.HasGround(element, out bool value);
                if (has)
                    return value;

                if (CategoryChecks.IsCategoryEight(element))
                {
                    if (GroundLightingDevices is false)
                        return false;
                }
                else if (CategoryChecks.IsCategorySeven(element))
                {
                    if (GroundLightingFixtures is false)
                        return false;
                }
                else if (CategoryChecks.IsCategorySix(element))
                {
                    if (GroundElectricalFixtures is false)
                        return false;
                }
                else if (CategoryChecks.IsCategoryFive(element))
                {
                    if (GroundElectricalEquipment is false)
                        return false;
                }

                return true;
            }).ToList();

            return elementsPower;
        }

        /// <summary>
        /// Keeps the neighbours for which IsPower is true.
        /// </summary>
        private IList<Element> CalculateSwitch(IEnumerable<Element> elementsCircuits, ElectricalSystem electricalSystem) {
            var wireType = electricalSystem.GetWireType();
            var GroundLightingDevices = wireType.GroundLightingDevicesParameter();
            var GroundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var GroundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var GroundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            IList<Element> elementsPower = elementsCircuits.Where(this.IsPower).ToList();

            return elementsPower;
        }
        /// <summary>
        /// Keeps the neighbours for which IsReturn is true.
        /// </summary>
        private IList<Element> CalculateCommand(IEnumerable<Element> elementsCircuits, ElectricalSystem electricalSystem) {
            var wireType = electricalSystem.GetWireType();
            var GroundLightingDevices = wireType.GroundLightingDevicesParameter();
            var GroundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var GroundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var GroundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            IList<Element> elementsPower = elementsCircuits.Where(this.IsReturn).ToList();

            return elementsPower;
        }

        /// <summary>
        /// Builds the hot, neutral and ground wires of one power circuit from paths on the given
        /// target grid. It then runs switch routing for each element in elementsPath on the main
        /// grid, and finally adds penalties scaled by conductor counts.
        /// </summary>
        private void CalculateWidth(SuperGrid superGrid, ElectricalSystem electricalSystem,
            IList<Element> elementsPath, IList<Element> elementsCircuits,
            IList<Element> elementsSwitch, IList<Element> elementsCommand,
            double penaltyTarget) {
            IList<Element> elementsPath2 = superGrid.PathElements(elementsCircuits);
            IList<Element> elementsPath3 = superGrid.PathElements(elementsSwitch);
            IList<Element> elementsPath4 = superGrid.PathElements(elementsCommand);

            // Hot wires follow the path to elementsCommand, the neutral follows the path to
            // elementsSwitch, and the ground follows the path to elementsCircuits.
            this.CalculateElectricalEquipments(electricalSystem,
                elementsPath: elementsPath4,
                elementsWire: elementsPath3,
                elementsSwitch: elementsPath2);

            // Get Target for PenaltyPath range width
            var elementIdNodesPath = elementsPath4.Where(e => e is CableTrayConduitBase).Select(e => ConduitExtensions.GetLowestConnectedId(e)).Distinct().ToList();
            var elementIdNodes = elementsPath3.Where(e => e is CableTrayConduitBase).Select(e => ConduitExtensions.GetLowestConnectedId(e)).Distinct().ToList();
            var elementIdNodesGround = elementsPath2.Where(e => e is CableTrayConduitBase).Select(e => ConduitExtensions.GetLowestConnectedId(e)).Distinct().ToList();

            // While the switch routing below runs, every node of the target grid carries a
            // temporary -1 on the main grid; it is cleared right after the loop.
            var nodeIds = superGrid.Nodes.Select(e => e.Element.Id).ToList();
            int penalty = -1;
            this.superGrid.AddPenaltyTemp(nodeIds, penalty);

            foreach (var element in elementsPath)
            {
                // Each iteration replaces the previous element's red and green load penalties with
                // this element's.
                ClearObstruction(this.superGrid, element);
                MethodEndWithMEPSystemTarget(this.superGrid, element);
            }
            this.superGrid.ClearPenaltyTemp(nodeIds);

            // Example: with penaltyTarget 0.1 and 3 hot, 1 neutral and 1 ground conductor, hot
            // path ids get 0.3, neutral path ids 0.1 and ground path ids 0.1.
            this.superGrid.AddPenalty(elementIdNodesPath, penaltyTarget * electricalSystem.HotConductorsNumber);
            this.superGrid.AddPenalty(elementIdNodes, penaltyTarget * electricalSystem.GetNeutralConductorsNumber());
            this.superGrid.AddPenalty(elementIdNodesGround, penaltyTarget * electricalSystem.GroundConductorsNumber);
        }

        /// <summary>
        /// Adds one Hot wire per phase entry. It then adds one Neutral wire if the circuit has any
        /// neutral conductor and one Ground wire if it has any ground conductor, however many there
        /// are.
        /// </summary>
        private void CalculateElectricalEquipments(ElectricalSystem electricalSystem,
            IList<Element> elementsPath, IList<Element> elementsWire, IList<Element> elementsSwitch) {

            var systemPhaseService = new ElectricalSystemPhaseService();

            var PhaseLabel = systemPhaseService.RevitPhaseLabel();
            var PhaseNumber = systemPhaseService.PhaseNumber(electricalSystem);
            for (int i = 0; i < PhaseNumber.Count; i++)
            {
                SuperWire hot = new SuperWire(electricalSystem, SuperWireType.Hot, i);
                // PhaseNumber holds indexes into the label list. For example, PhaseNumber [0, 2]
                // gives two hot wires, numbered 0 and 1, whose labels get label 0 and label 2
                // appended.
                hot.PhaseLabel = $"{hot.PhaseLabel}{PhaseLabel[PhaseNumber[i]]}";
                hot.AddElements(elementsPath);
                AddSuperWire(hot);
            }


            for (int i = 0; i < (electricalSystem.GetNeutralConductorsNumber() > 0 ? 1 : 0); i++)
            {
                SuperWire ret = new SuperWire(electricalSystem, SuperWireType.Neutral);
                ret.AddElements(elementsWire);
                AddSuperWire(ret);
            }

            for (int i = 0; i < (electricalSystem.GroundConductorsNumber > 0 ? 1 : 0); i++)
            {
                SuperWire gnd = new SuperWire(electricalSystem, SuperWireType.Ground);
                gnd.AddElements(elementsSwitch);
                AddSuperWire(gnd);
            }
        }

        /// <summary>
        /// Acts only on elements in category Nine. It builds switch-leg wires between the system's
        /// category Seven and category Eight neighbours on a grid reduced to the paths to all of
        /// its neighbours. Nothing is added when there is no category Seven neighbour.
        /// </summary>
        private void MethodEndWithMEPSystemTarget(SuperGrid superGrid, Element mepSystem) {
            if (CategoryChecks.IsCategoryNine(mepSystem))
            {
                var electricalSystem = mepSystem as MEPSystem;
                var elementsNeighbour = superGrid.Select(mepSystem.Id).GetNeighbourElements();
                IList<Element> elementsPath = superGrid.PathElements(elementsNeighbour);
                var targetNodes = this.superGrid.GetTargetNodes(elementsPath);
                var superGridTargets = new SuperGrid(this.superGrid.Document, targetNodes);

                var elements = elementsNeighbour.Where(e => CategoryChecks.IsCategoryEight(e)).ToList();
                var elementsCommand = elementsNeighbour.Where(e => CategoryChecks.IsCategorySeven(e)).ToList();
                // Category Eight neighbours are split into flagged ones, which have a positive
                // connector value, and parallel ones, which are the rest.
                var elementsFlagged = elements.Where(e => ConnectorExtensions.HasPositiveConnectorValue(e)).ToList();
                var elementsParallel = elements.Where(e => elementsFlagged.Contains(e) is false).ToList();
                var elementsSwitch = elementsCommand.Where(this.IsSwitch).ToList();

                if (elementsCommand.Any() is false)
                    return;

                // Calculate Switch Power
                if (elementsSwitch.Any())
                {
                    var elementsBase = elementsCommand.ToList();
                    var elementsSwitchAndCommand = elementsSwitch.ToList();
                    elementsSwitchAndCommand.AddRange(elements);

                    var typeSwitch = GetSwitchWire(elementsSwitchAndCommand);
                    int countSwitch = GetTargetHotNumber(electricalSystem, elementsSwitchAndCommand);

                    var pathElements1 = superGridTargets.PathElements(elementsBase);
                    var pathElements2 = superGridTargets.PathElements(elementsSwitchAndCommand);

                    for (int i = 0; i < countSwitch; i++)
                    {
                        SuperWire ret = new SuperWire(mepSystem, SuperWireType.Return);
                        ret.AddElements(pathElements1);
                        this.AddSuperWire(ret);

                        SuperWire sw = new SuperWire(mepSystem, typeSwitch);
                        sw.AddElements(pathElements2);
                        this.AddSuperWire(sw);
                    }
                    return;
                }

                // With flagged elements and no parallel ones, countPower wires run from the
                // category Seven elements to the flagged ones.
                if (elementsFlagged.Any() && elementsParallel.Any() is false)
                {
                    var elementsPower = elementsCommand.ToList();
                    elementsPower.AddRange(elementsFlagged);

                    int countPower = GetTargetHotNumber(electricalSystem, elementsPower);
                    var typePower = GetSwitchWire(elementsPower);
                    var pathPower = superGridTargets.PathElements(elementsPower);

                    for (int i = 0; i < countPower; i++)
                    {
                        SuperWire power = new SuperWire(mepSystem, typePower);
                        power.AddElements(pathPower);
                        this.AddSuperWire(power);
                    }
                }

                if (elementsParallel.Any())
                {
                    var element = elementsParallel.First();
                    var distance = ElementPlacement.GetCenterPoint(element);
                    // Sorts by distance from the first parallel element, then a stable descending
                    // sort by score puts that element first, 4-way elements next and the rest in
                    // distance order. Example: A first, D at 1, B at 2 and C (4-way) at 5 gives A,
                    // C, D, B.
                    var elementsParallelCorrect = elementsParallel
                        .OrderBy(e => ElementPlacement.GetCenterPoint(e).DistanceTo(distance))
                        .ToList();
                    elementsParallelCorrect = elementsParallelCorrect
                        .OrderByDescending(e =>
                        {
                            if (e == element) return 10;
                            if (this.familyParameterFindSwitchFactory.Is4Way(e)) return 5;
                            return 0;
                        }).ToList();

                    // The feed path runs from the category Seven elements to the last element of
                    // the chain plus the flagged ones.
                    var elementsPath2 = elementsCommand.ToList();
                    elementsPath2.Add(elementsParallelCorrect.Last());
                    elementsPath2.AddRange(elementsFlagged);
                    var countParallel = GetTargetHotNumber(electricalSystem, elementsPath2);
                    var typeParallel = GetSwitchWire(elementsPath2);
                    var mepPath1 = superGridTargets.PathElements(elementsPath2);

                    for (int i = 0; i < countParallel; i++)
                    {
                        SuperWire power = new SuperWire(mepSystem, typeParallel);

                        power.AddElements(mepPath1);

                        this.AddSuperWire(power);
                    }

                    // Each neighbouring pair in the chain gets two Parallel wires per count. For
                    // example, four chained elements with count 2 give 3 pairs × 2 × 2 = 12 wires.
                    for (int i = 1; i < elementsParallelCorrect.Count; i++)
                    {
                        var e1 = elementsParallelCorrect[i - 1];
                        var e2 = elementsParallelCorrect[i];
                        var mepPath2 = superGridTargets.PathElements(new List<Element>() { e1, e2 });
                        for (int j = 0; j < countParallel; j++)
                        {
                            SuperWire data = new SuperWire(mepSystem, SuperWireType.Parallel);
                            data.AddElements(mepPath2);
                            this.AddSuperWire(data);

                            SuperWire data2 = new SuperWire(mepSystem, SuperWireType.Parallel);
                            data2.AddElements(mepPath2);
                            this.AddSuperWire(data2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hot conductor count for switch wires. It is 1 by default, becomes the system's
        /// HotConductorsNumber when GetElectricalSystem finds a system, and a HasReturn value from
        /// the elements' family parameters overrides both.
        /// </summary>
        private int GetTargetHotNumber(MEPSystem element, IEnumerable<Element> elements) {
            int count = 1;

            var electricalSystem = ElectricalSystemExtensions2.GetElectricalSystem(element);

            if (electricalSystem is not null)
                count = electricalSystem.HotConductorsNumber;

            bool has = this.familyParameterFindSwitchFactory.HasReturn(elements, out int value);
            if (has)
                count = value;

            return count;
        }

        /// <summary>
        /// Returns Return unless the family parameters read by HasCommand report true, in which
        /// case it returns Command.
        /// </summary>
        private SuperWireType GetSwitchWire(IEnumerable<Element> elements) {
            var type = SuperWireType.Return;

            bool has = this.familyParameterFindSwitchFactory.HasCommand(elements, out bool value);
            if (has)
            {
                if (value)
                {
                    type = SuperWireType.Command;
                }
            }
            return type;
        }

        /// <summary>
        /// Adds one wire of the given type per hot conductor, or one wire when no electrical system
        /// is found.
        /// </summary>
        private void AddSuperWire(Element element, IList<Element> elements, SuperWireType type) {
            var electricalSystem = ElectricalSystemExtensions2.GetElectricalSystem(element as MEPSystem);

            int count = 1;
            if (electricalSystem is not null)
                count = electricalSystem.HotConductorsNumber;

            for (int i = 0; i < count; i++)
            {
                SuperWire data = new SuperWire(element, type);
                data.AddElements(elements);
                AddSuperWire(data);
            }
        }

        /// <summary>
        /// Adds to the scratch list that CalculateMepSystem clears and returns, not to
        /// SuperWireCollection. Wires with no electrical system, a negative Length or no element
        /// ids are dropped.
        /// </summary>
        public void AddSuperWire(SuperWire superWire) {
            if (superWire.ElectricalSystem is not null)
            {
                if (superWire.Length() >= 0)
                {
                    if (superWire.ElementIds.Count > 0)
                        this._calculateSuperwires.Add(superWire);
                }
            }
        }

        /// <summary>
        /// Inverts the wires into a map from element id to the wires passing through it. Each wire
        /// is listed once per id, even if it holds that id more than once.
        /// </summary>
        private Dictionary<ElementId, List<SuperWire>> ElementsPerWire(IEnumerable<SuperWire> collection) {
            var dictionaryConflicts = new Dictionary<ElementId, List<SuperWire>>();

            foreach (var item in collection)
            {
                foreach (var elementId in item.ElementIds)
                {
                    if (dictionaryConflicts.ContainsKey(elementId))
                    {
                        var list = dictionaryConflicts[elementId];
                        if (list.Contains(item) is false)
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        var list = new List<SuperWire>();
                        list.Add(item);
                        dictionaryConflicts.Add(elementId, list);
                    }
                }
            }

            return dictionaryConflicts;
        }

        /// <summary>
        /// Builds the same mapping over the published collection.
        /// </summary>
        public Dictionary<ElementId, List<SuperWire>> Dictionary() {
            return ElementsPerWire(this.SuperWireCollection);
        }

        /// <summary>
        /// Where more than one Ground wire with a valid wire type crosses an element id, the id
        /// stays on one wire and is removed from the others. Ranking is by SizeNameCompare
        /// descending, with ties broken by higher GetStartSlot because LINQ ordering is stable.
        /// Non-ground wires are not changed.
        /// </summary>
        private void ConflictsRemove(Dictionary<ElementId, List<SuperWire>> dictionaryConflicts) {
            foreach (var item in dictionaryConflicts.ToList())
            {
                var elementId = item.Key;
                var values = item.Value.Where(e => e.IsTypeNull() == false).ToList()
                    .Where(e => e.IsTypeGround() && ElectricalSystemExtensions.IsWireTypeValid(e.ElectricalSystem)).ToList();

                if (values.Count > 1)
                {
                    foreach (var conflict in values.OrderByDescending(e => e.GetStartSlot()).OrderByDescending(e => e.SizeNameCompare()).Skip(1))
                        conflict.ElementIds.Remove(elementId);
                }
            }
        }

        /// <summary>
        /// Decides whether an element takes the hot conductor, with a family parameter read by
        /// HasPhase deciding first. Otherwise: category Six follows its positive connector value.
        /// Category Seven is true only when FindMatchingElement returns null. Category Eight is
        /// true with a positive connector value, false when it has no connected element in
        /// DomainUndefined and its matching element is an MEPSystem, and true otherwise. Every
        /// other element is true.
        /// </summary>
        private bool IsPower(Element element) {
            bool hasPower = this.familyParameterFindSwitchFactory.HasPhase(element, out bool value);
            if (hasPower)
                return value;

            if (CategoryChecks.IsCategorySix(element))
                return ConnectorExtensions.HasPositiveConnectorValue(element);

            if (CategoryChecks.IsCategorySeven(element))
                return ElectricalSystemExtensions2.FindMatchingElement(element) is null;

            if (CategoryChecks.IsCategoryEight(element))
            {
                if (ConnectorExtensions.HasPositiveConnectorValue(element))
                    return true;

                var elementsPower = ConnectorExtensions.GetConnectedElementsInDomain(element, Domain.DomainUndefined);

                if (elementsPower.Any() is false)
                {
                    var systemPower = ElectricalSystemExtensions2.FindMatchingElement(element);
                    if (systemPower is MEPSystem)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the same pattern for the neutral, with HasNeutral deciding first. Unlike
        /// IsPower, category Seven is always true, and a category Eight element with any connected
        /// element in DomainUndefined is false.
        /// </summary>
        private bool IsReturn(Element element) {
            bool hasReturn = this.familyParameterFindSwitchFactory.HasNeutral(element, out bool value);
            if (hasReturn) return value;

            if (CategoryChecks.IsCategorySix(element))
                return ConnectorExtensions.HasPositiveConnectorValue(element);

            if (CategoryChecks.IsCategorySeven(element) is false && CategoryChecks.IsCategoryEight(element))
            {
                if (ConnectorExtensions.HasPositiveConnectorValue(element))
                    return true;

                var elementsPower = ConnectorExtensions.GetConnectedElementsInDomain(element, Domain.DomainUndefined);

                if (elementsPower.Any())
                    return false;

                var systemPower = ElectricalSystemExtensions2.FindMatchingElement(element);
                if (systemPower is MEPSystem)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Relay test by family parameter; MethodEndWithMEPSystemTarget uses it to pick switches
        /// out of the category Seven elements.
        /// </summary>
        private bool IsSwitch(Element element) {
            var value = this.familyParameterFindSwitchFactory.IsRelay(element);
            return value;
        }
    }
}

/*
 * Builds conductor runs (SuperWire objects) for Revit electrical systems by routing over a shared
 * SuperGrid, and keeps them in an observable collection. GetCalculateWires is the core. For each
 * system it picks the neighbour elements from the grid, skips some system types, and produces a
 * single data wire, a null wire, or separate hot, neutral and ground wires plus switch-system
 * wires routed on a sub-grid. As routes are found it adds penalties to the grid, so routing of
 * later systems sees the load already placed. New wires are staged in AddSuperWireTemp, trimmed
 * where shared grounds overlap, and then appended or merged by the public update methods.
 * Temporary penalties from stored routes are tracked in penaltyElementIds, and each new
 * application clears the previous one first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.UI;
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
    /// <summary>
    /// Routes are always computed against the SuperGrid given at construction, and every result
    /// passes through the AddSuperWireTemp staging list before any caller copies it into
    /// SuperWireCollection.
    /// </summary>
    public class SuperWires
    {
        /// <summary>
        /// The switch-system and family-parameter services are created once here and reused by
        /// every calculation and filter call.
        /// </summary>
        public SuperWires(SuperGrid superGrid)
        {
            this.superGrid = superGrid;
            this.switchSystemService = new SwitchSystemService();
            this.familySwitchService = new FamilyParameterFindSwitchFactory();
        }

        /// <summary>
        /// Document
        /// </summary>
        public Document Document => this.superGrid.Document;

        /// <summary>
        /// SuperGrid
        /// </summary>
        internal List<SuperNode> SuperGridNodes => this.superGrid.Nodes;

        /// <summary>
        /// SuperWireCollection
        /// </summary>
        public ObservableCollection<SuperWire> SuperWireCollection { get; set; } = new ObservableCollection<SuperWire>();

        /// <summary>
        /// Ids that received red or green temporary penalties in the last
        /// UpdateSuperGridPenaltyStorageRoutes call; that method clears them from the grid before
        /// applying the next set, so only one element's stored routes are in force at a time.
        /// </summary>
        private List<ElementId> penaltyElementIds = new List<ElementId>();
        /// <summary>
        /// Staging list filled by AddSuperWire; GetCalculateWires clears it at its start and
        /// returns this same instance, so a returned list is emptied by the next calculation and
        /// must be consumed first.
        /// </summary>
        private List<SuperWire> AddSuperWireTemp = new List<SuperWire>();
        private SuperGrid superGrid;
        private readonly SwitchSystemService switchSystemService;
        private readonly FamilyParameterFindSwitchFactory familySwitchService;

        /// <summary>
        /// Per-conductor penalty unit; AddWires multiplies it by the conductor count of each kind,
        /// and data paths receive it once.
        /// </summary>
        private const double DefaultPenaltyValue = 0.1;
        /// <summary>
        /// Temporary penalty applied to the red elements of a stored route.
        /// </summary>
        private const double RedPenalty = 1e9;
        /// <summary>
        /// Temporary penalty applied to the green elements of a stored route; it is negative, the
        /// opposite sign of RedPenalty.
        /// </summary>
        private const double GreenPenalty = -1e6;

        /// <summary>
        /// Returns false for null or empty input. Otherwise it recomputes every circuit touched by
        /// the input and merges the results into SuperWireCollection. Each new wire updates all
        /// existing wires it is Similar to, or is appended if none match. The result is true only
        /// when at least one existing wire was updated, so a run that only appends returns false.
        /// </summary>
        public bool UpdateSuperWire(IEnumerable<SuperWire> superWire, bool updatePanel = false)
        {
            if (superWire == null) return false;
            if (!superWire.Any()) return false;
            var InternalStopwatch = Stopwatch.StartNew();

            // If any input wire is of electrical type, panel mode is forced on, so every circuit
            // on the same panels is recalculated, not just the input circuits.
            if (superWire.Any(e => e.IsTypeElectrical()))
            {
                updatePanel = true;
            }

            // OfType<ElementId> drops the nulls produced when a system is not an MEPSystem or has
            // no base equipment, so such wires contribute no panel.
            var panelIds = superWire
                .Select(e => (e.ElectricalSystem as MEPSystem)?.BaseEquipment?.Id)
                .OfType<ElementId>()
                .Distinct();

            // This query is deferred and is re-run at each Similar lookup below, so wires appended
            // during the loop are already visible to later matches. In panel mode it selects wires
            // whose base equipment is in panelIds; otherwise it selects wires sharing an input
            // wire's system id.
            var superWireCollection = this.SuperWireCollection.Where(wire =>
            {
                if (updatePanel)
                {
                    return panelIds.Any(panel => (wire.ElectricalSystem as MEPSystem)?.BaseEquipment?.Id == panel);
                }
                else
                {
                    return superWire.Any(e => (wire.ElectricalSystem as Element)?.Id == (e.ElectricalSystem as Element)?.Id);
                }
            });

            // Grouping by Id and taking the first element of each group leaves one circuit per id.
            // For example, five wires on two circuits yield two circuits to recalculate.
            var circuits = superWireCollection
                .Select(e => e.Circuit)
                .GroupBy(e => e.Id)
                .ToDictionary(e => e.Key, e => e.FirstOrDefault())
                .Values
                .ToList();

            var wires = GetCalculateWires(circuits, DefaultPenaltyValue);
            bool any = false;

            foreach (var newWire in wires)
            {
                var updateWires = superWireCollection.Where(e => e.Similar(newWire)).ToList();
                if (updateWires.Any())
                {
                    foreach (var wire in updateWires)
                    {
                        wire.Update(newWire);
                        any = true;
                    }
                }
                else
                {
                    this.SuperWireCollection.Add(newWire);
                }
            }

            InternalStopwatch.Stop();
            return any;
        }

        /// <summary>
        /// UpdateSuperWire
        /// </summary>
        /// <param name="superWire"></param>
        /// <returns></returns>
        public bool UpdateSuperWire(SuperWire superWire)
        {
            bool any = false;
            if (superWire == null) return any;
            var electricalSystem = superWire.ElectricalSystem;
            // Deferred query, re-evaluated on each lookup, so wires appended in the loop can be
            // matched by later new wires of the same system.
            var superWireCollection = this.SuperWireCollection.Where(e => (e.ElectricalSystem as Element)?.Id == electricalSystem.Id);

            // The wire's current elements carry a temporary penalty of -1 while the route is
            // recomputed; the call at the end of the method removes it.
            this.superGrid.AddPenaltyTemp(superWire.ElementIds, -1);
            var wires = GetCalculateWires(new List<Element>() { electricalSystem }, DefaultPenaltyValue);

            foreach (var newWire in wires)
            {
                var updateWires = superWireCollection.Where(e => e.Similar(newWire)).ToList();
                if (updateWires.Any())
                {
                    foreach (var wire in updateWires)
                    {
                        wire.Update(newWire);
                        any = true;
                    }
                }
                else
                {
                    this.SuperWireCollection.Add(newWire);
                }
            }

            this.superGrid.ClearPenaltyTemp(superWire.ElementIds);

            return any;
        }
        /// <summary>
        /// Replaces all wires of the given wire's system instead of merging. It removes them,
        /// recomputes, and inserts the new wires at the front. The result reports whether any wire
        /// was removed.
        /// </summary>
        private bool UpdateSuperWireRemoveInsert(SuperWire superWire)
        {
            bool any = false;
            if (superWire == null) return any;
            var electricalSystem = superWire.ElectricalSystem;

            var superWireRemove = this.SuperWireCollection.Where(e => (e.ElectricalSystem as Element)?.Id == electricalSystem.Id).ToList();
            foreach (var item in superWireRemove)
            {
                any |= this.SuperWireCollection.Remove(item);
            }

            // The same temporary -1 on the old route as in UpdateSuperWire, cleared after the
            // recalculation.
            this.superGrid.AddPenaltyTemp(superWire.ElementIds, -1);
            var wires = GetCalculateWires(new List<Element>() { electricalSystem }, DefaultPenaltyValue);

            // Reversing and then inserting each wire at index 0 keeps the computed order. For
            // example, new wires a, b, c end up as a, b, c at the head of the collection.
            foreach (var wire in wires.Reverse())
            {
                this.SuperWireCollection.Insert(0, wire);
            }

            this.superGrid.ClearPenaltyTemp(superWire.ElementIds);

            return any;
        }

        /// <summary>
        /// Calculate Wires
        /// </summary>
        /// <param name="mepSystems"></param>
        public void CalculateWires(IList<Element> mepSystems)
        {
            double penaltyValue = DefaultPenaltyValue;

            var wires = GetCalculateWires(mepSystems, penaltyValue);
            foreach (var wire in wires)
            {
                this.SuperWireCollection.Add(wire);
            }
        }
        /// <summary>
        /// Processes the systems in order against the shared grid. The penalties left by each
        /// system are in place when later systems are routed, so the input order affects the
        /// routes. Only electrical circuits produce wires. The staged list is trimmed for shared
        /// grounds and returned.
        /// </summary>
        private IList<SuperWire> GetCalculateWires(IList<Element> mepSystems, double penaltyValue = DefaultPenaltyValue)
        {
            this.AddSuperWireTemp.Clear();

            // The map from electrical system id to its switch systems is built once per call and
            // consulted for each power circuit.
            var dictionarySwitchSystemService = this.switchSystemService.SelectElectricalSystemIdWithSwitchSystems(superGrid.Document);

            // Progress has one step per system plus extra steps. When Update returns true, the
            // loop stops, and the wires staged so far still go through the shared-ground trimming
            // and are returned.
            using (var progress = new UpdaterDisposable("Wire", mepSystems.Count + 3, true))
            {
                foreach (var element in mepSystems)
                {
                    if (progress.Update() == true)
                        break;

                    var elementsNeighbour = superGrid.Select(element.Id).GetNeighbourElements();

                    // Elements that are not electrical circuits are passed over with no wire
                    // produced.
                    if (element.IsCategoryElectricalCircuit())
                    {
                        var document = element.Document;
                        var electricalSystem = element as ElectricalSystem;
                        var electricalSystemType = electricalSystem.SystemType;

                        // Undefined and balanced or unbalanced power systems are skipped. The
                        // data-like types get one Data wire each. PowerCircuit and the raw enum
                        // values 30 and 31 go on to the power handling below, and every other
                        // value is skipped.
                        switch (electricalSystemType)
                        {
                            // Skip
                            case ElectricalSystemType.UndefinedSystemType:
                            case ElectricalSystemType.PowerBalanced:
                            case ElectricalSystemType.PowerUnBalanced:
                                continue;
                            // Data
                            case ElectricalSystemType.Data:
                            case ElectricalSystemType.Telephone:
                            case ElectricalSystemType.Security:
                            case ElectricalSystemType.FireAlarm:
                            case ElectricalSystemType.NurseCall:
                            case ElectricalSystemType.Controls:
                            case ElectricalSystemType.Communication:
                                // Fix Storage
                                UpdateSuperGridPenaltyStorageRoutes(superGrid, element);

                                var superWire = new SuperWire(element, SuperWireType.Data);
                                var path = superGrid.PathElements(elementsNeighbour);
                                superWire.AddElements(path);
                                // The data path receives the plain penalty value permanently,
                                // once, regardless of conductor counts.
                                superGrid.AddPenalty(path, penaltyValue);
                                AddSuperWire(superWire);
                                continue;
                            // Power
                            case ElectricalSystemType.PowerCircuit:
                                break;
                            default:
                                if ((int)electricalSystemType >= 30 && (int)electricalSystemType <= 31)
                                {
                                    break;
                                }
                                continue;
                        }

                        // A circuit with zero runs gets a single Null wire along the full
                        // neighbour path. It gets no conductor split and adds no penalty.
                        if (electricalSystem.RunsNumber == 0)
                        {
                            var nullWire = new SuperWire(electricalSystem, SuperWireType.Null);
                            nullWire.AddElements(superGrid.PathElements(elementsNeighbour));
                            AddSuperWire(nullWire);
                            continue;
                        }

                        var wireType = electricalSystem.GetWireType();

                        // Ground
                        var groundLightingDevices = wireType.GroundLightingDevicesParameter();
                        var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
                        var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
                        var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

                        // Circuits with no entry in the switch map route no switch systems; the
                        // empty list keeps AddWires uniform.
                        var switchSystems = new List<Element>();
                        if (dictionarySwitchSystemService.TryGetValue(electricalSystem.Id, out var switchSystemsService))
                        {
                            switchSystems = switchSystemsService.OfType<Element>().ToList();
                        }

                        // Each conductor kind gets its own target set, so hot, neutral and ground
                        // can end at different elements; see the three filter methods.
                        var elementsNeighbourGround = FilterGroundElements(elementsNeighbour, electricalSystem);
                        var elementsNeighbourNeutral = FilterNeutralElements(elementsNeighbour, electricalSystem);
                        var elementsNeighbourPhase = FilterPhaseElements(elementsNeighbour, electricalSystem);

                        // Fix Storage
                        UpdateSuperGridPenaltyStorageRoutes(superGrid, element);

                        // The sub-grid is built from the target nodes of this circuit's full path
                        // plus every system in the batch, and the hot, neutral and ground routes
                        // in AddWires are searched on it.
                        var selectElement = superGrid.PathElements(elementsNeighbour).ToList();
                        selectElement.AddRange(mepSystems);

                        var nodesTargets = superGrid.GetTargetNodes(selectElement);
                        var smallGrid = new SuperGrid(document, nodesTargets);

                        // A failure in AddWires is logged with the system id and name, and the
                        // loop moves on. Wires already staged for this circuit before the failure
                        // stay in the list.
                        try
                        {
                            AddWires(smallGrid, electricalSystem, switchSystems, elementsNeighbourGround, elementsNeighbourNeutral, elementsNeighbourPhase, penaltyValue);
                        }
                        catch (System.Exception)
                        {
                            Log.WriteLine($"{electricalSystem.Id} {electricalSystem.Name}");
                        }
                    }
                }
                progress.Update();

                progress.Update();

                // Shared-ground trimming works only on this call's staged wires, not on wires
                // already in SuperWireCollection.
                bool RemoveSharedGroundEnable = true;
                if (RemoveSharedGroundEnable)
                    RemoveWiresSharedGround(GetSuperWireDictionary(AddSuperWireTemp));
            }

            return this.AddSuperWireTemp;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed at build time
        /// unless DEBUG_DISABLE is defined.
        /// </summary>
        [Conditional("DEBUG_DISABLE")]
        private void DebugAddNullWire(MEPSystem system, IList<Element> path)
        {
            var nullWire = new SuperWire(system, SuperWireType.Null);
            nullWire.AddElements(path);
            AddSuperWire(nullWire);
        }

        /// <summary>
        /// First removes the temporary penalties tracked in penaltyElementIds, whichever element
        /// set them. Then, if the storage service holds routes for this element, it applies
        /// RedPenalty to its red elements and GreenPenalty to its green ones and records both sets
        /// for the next clear.
        /// </summary>
        private void UpdateSuperGridPenaltyStorageRoutes(SuperGrid superGrid, Element element)
        {
            var document = element.Document;
            var systemRoutesService = new StorageElectricalSystemRoutesService();
            var redPenalty = RedPenalty;
            var greenPenalty = GreenPenalty; // -10000 * 100 // -1M

            superGrid.ClearPenaltyTemp(this.penaltyElementIds);
            penaltyElementIds.Clear();

            if (systemRoutesService.Contain(element))
            {
                var redElement = systemRoutesService.RedLoad(element);
                var greenElement = systemRoutesService.GreenLoad(element);

                this.penaltyElementIds.AddRange(redElement);
                this.penaltyElementIds.AddRange(greenElement);

                superGrid.AddPenaltyTemp(redElement, redPenalty);
                superGrid.AddPenaltyTemp(greenElement, greenPenalty);
            }


        }

        /// <summary>
        /// A family-level ground answer from HasGround takes precedence. Otherwise an element is
        /// dropped only if it is a lighting device, lighting fixture, electrical fixture or
        /// electrical equipment and the wire type's ground flag for that category is false. Any
        /// other category is kept. For example, a lighting fixture without a family answer is
        /// excluded when GroundLightingFixtures is false.
        /// </summary>
        private IList<Element> FilterGroundElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            var list = elementsNeighbour.Where(i =>
            {
                if (familySwitchService.HasGround(i, out var has))
                {
                    return has;
                }

                if (i.IsCategoryLightingDevices())
                {
                    if (groundLightingDevices == false)
                    {
                        return false;
                    }
                }
                else if (i.IsCategoryLightingFixtures())
                {
                    if (groundLightingFixtures == false)
                    {
                        return false;
                    }
                }
                else if (i.IsCategoryElectricalFixtures())
                {
                    if (groundElectricalFixtures == false)
                    {
                        return false;
                    }
                }
                else if (i.IsCategoryElectricalEquipment())
                {
                    if (groundElectricalEquipment == false)
                    {
                        return false;
                    }
                }

                return true;
            }).ToList();
            return list;
        }
        /// <summary>
        /// A family-level answer from HasPhase takes precedence. Electrical fixtures are kept only
        /// when they have a connector with apparent load. Lighting fixtures are kept only when
        /// GetLightingSwitchElement returns null. Lighting devices with an apparent-load connector
        /// are kept. Other lighting devices are dropped only when they have no Undefined-domain
        /// connector elements and their lighting switch element is an MEPSystem. All other elements
        /// are kept.
        /// </summary>
        private IList<Element> FilterPhaseElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            var list = elementsNeighbour.Where(i =>
            {
                if (familySwitchService.HasPhase(i, out var has)) return has;

                if (i.IsCategoryElectricalFixtures())
                {
                    return i.HasConnectorElectricalWithApparetLoad();
                }
                else if (i.IsCategoryLightingFixtures())
                {
                    var switchElement = i.GetLightingSwitchElement();
                    return switchElement == null;
                }
                else if (i.IsCategoryLightingDevices())
                {
                    if (i.HasConnectorElectricalWithApparetLoad())
                        return true;

                    var connectorElementsSwitch = i.GetConnectorElements(Domain.Undefined).ToList();
                    if (!connectorElementsSwitch.Any())
                    {
                        if (i.GetLightingSwitchElement() is MEPSystem)
                        {
                            return false;
                        };
                    }
                }

                return true;
            }).ToList();
            return list;
        }
        /// <summary>
        /// Mirrors FilterPhaseElements with two differences: lighting fixtures are always kept, and
        /// a lighting device without an apparent-load connector is dropped as soon as it has any
        /// Undefined-domain connector element. For example, such a device with one Undefined
        /// connector stays a phase target but is not a neutral target.
        /// </summary>
        private IList<Element> FilterNeutralElements(IEnumerable<Element> elementsNeighbour, ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            var groundLightingDevices = wireType.GroundLightingDevicesParameter();
            var groundLightingFixtures = wireType.GroundLightingFixturesParameter();
            var groundElectricalFixtures = wireType.GroundElectricalFixturesParameter();
            var groundElectricalEquipment = wireType.GroundElectricalEquipmentParameter();

            var list = elementsNeighbour.Where(i =>
            {
                if (familySwitchService.HasNeutral(i, out var has)) return has;

                if (i.IsCategoryElectricalFixtures())
                {
                    return i.HasConnectorElectricalWithApparetLoad();
                }
                else if (i.IsCategoryLightingFixtures())
                {
                    // noting to add!
                }
                else if (i.IsCategoryLightingDevices())
                {
                    if (i.HasConnectorElectricalWithApparetLoad())
                        return true;

                    // Any Undefined-domain connector element excludes the device here, whereas the
                    // phase filter keeps it in that case.
                    var connectorElementsSwitch = i.GetConnectorElements(Domain.Undefined).ToList();
                    if (connectorElementsSwitch.Any())
                        return false;

                    if (i.GetLightingSwitchElement() is MEPSystem)
                    {
                        return false;
                    };
                }

                return true;
            }).ToList();
            return list;
        }

        /// <summary>
        /// The last three parameters receive the ground, neutral and phase target lists, in that
        /// order, from GetCalculateWires. For each kind, the distinct first-run ids of the conduit
        /// and cable tray elements on its sub-grid path are gathered for the final penalties.
        /// </summary>
        private void AddWires(SuperGrid smallGrid, ElectricalSystem electricalSystem, IList<Element> switchSystems, IList<Element> elementsNeighbourNoT, IList<Element> elementsNeighbourNoN, IList<Element> elementsNeighbourNoF, double penaltyValue)
        {
            // FFF
            var pathF = smallGrid.PathElements(elementsNeighbourNoF);
            var conduitsElectricalIdGroupF = pathF
                .Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId())
                .Distinct()
                .ToList();

            // NNN
            var pathN = smallGrid.PathElements(elementsNeighbourNoN);
            var conduitsElectricalIdGroupN = pathN
                .Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId())
                .Distinct()
                .ToList();

            // TTT
            var pathT = smallGrid.PathElements(elementsNeighbourNoT);
            var conduitsElectricalIdGroupT = pathT
                .Where(el => el is CableTrayConduitBase)
                .Select(el => el.GetElementFirstRunId())
                .Distinct()
                .ToList();


            // Hot, neutral and ground wires are staged before any switch wire of this circuit.
            AddWiresElectricalFNT(electricalSystem, pathF, pathN, pathT);

            var nodesIdTargets = smallGrid.Nodes.Select(e => e.Element.Id).ToList();
            var penaltyValueTargets = -1;
            // While the circuit's switch systems are routed on the main grid, every element of the
            // sub-grid carries a temporary -1; it is removed once all switch systems are done.
            superGrid.AddPenaltyTemp(nodesIdTargets, penaltyValueTargets);

            foreach (var switchSystem in switchSystems)
            {
                // Fix Storage
                UpdateSuperGridPenaltyStorageRoutes(superGrid, switchSystem);
                AddWireSwitchSystem(superGrid, switchSystem);
            }

            superGrid.ClearPenaltyTemp(nodesIdTargets);
            // Add Penalty and Penalty Shared
            superGrid.AddPenalty(conduitsElectricalIdGroupF, penaltyValue * electricalSystem.HotConductorsNumber);
            superGrid.AddPenalty(conduitsElectricalIdGroupN, penaltyValue * electricalSystem.GetNeutralConductorsNumber());
            superGrid.AddPenalty(conduitsElectricalIdGroupT, penaltyValue * electricalSystem.GroundConductorsNumber);
        }

        /// <summary>
        /// Stages one Hot wire per entry of PhaseNumber, one Neutral per neutral conductor and one
        /// Ground per ground conductor, each along the path of its kind.
        /// </summary>
        private void AddWiresElectricalFNT(ElectricalSystem electricalSystem, IList<Element> pathF, IList<Element> pathN, IList<Element> pathT)
        {
            var electricalSystemPhaseService = new ElectricalSystemPhaseService();
            var abcString = "ABC";
            var numbers = electricalSystemPhaseService.PhaseNumber(electricalSystem);
            for (int i = 0; i < numbers.Count; i++)
            {
                var superWire = new SuperWire(electricalSystem, SuperWireType.Hot, i);
                // Each phase index picks a letter from "ABC", so indices must be 0 to 2. For
                // example, numbers [0, 2] give hot wires with indices 0 and 1 labelled with A and
                // C.
                superWire.PhaseLabel += abcString[numbers[i]];
                superWire.AddElements(pathF);
                AddSuperWire(superWire);
            }
            for (int i = 0; i < electricalSystem.GetNeutralConductorsNumber(); i++)
            {
                var superWire = new SuperWire(electricalSystem, SuperWireType.Neutral);
                superWire.AddElements(pathN);
                AddSuperWire(superWire);
            }
            for (int i = 0; i < electricalSystem.GroundConductorsNumber; i++)
            {
                var superWire = new SuperWire(electricalSystem, SuperWireType.Ground);
                superWire.AddElements(pathT);
                AddSuperWire(superWire);
            }
        }

        /// <summary>
        /// Acts only on switch-system elements. Their neighbours are split into lighting devices
        /// and lighting fixtures. Devices with an apparent-load connector count as sensors, and the
        /// rest as plain switches. Fixtures marked as relays by the family service are treated
        /// separately. Without any lighting fixture nothing is staged.
        /// </summary>
        private void AddWireSwitchSystem(SuperGrid grid, Element switchSystem)
        {
            if (switchSystem.IsCategorySwitchSystem())
            {
                var swg = switchSystem as MEPSystem;

                var elementsNeighbours = grid.Select(switchSystem.Id).GetNeighbourElements();
                var elementsPathSwitchSystem = grid.PathElements(elementsNeighbours);
                var nodesTargets = superGrid.GetTargetNodes(elementsPathSwitchSystem);
                // The sub-grid is built from the nodes of the switch system's own path and is used
                // for all wires below.
                var smallGrid = new SuperGrid(superGrid.Document, nodesTargets);

                var elementLightingSwitchDevices = elementsNeighbours.Where(i => i.IsCategoryLightingDevices()).ToList();
                var elementLightingSwitchFixtures = elementsNeighbours.Where(i => i.IsCategoryLightingFixtures()).ToList();
                var elementLightingSensorDevices = elementLightingSwitchDevices.Where(i => i.HasConnectorElectricalWithApparetLoad()).ToList();
                var elementLightingSwitchDevicesNoLoad = elementLightingSwitchDevices.Where(i => !elementLightingSensorDevices.Contains(i)).ToList();

                var elementLightingOrDimmers = elementLightingSwitchFixtures.Where(i => familySwitchService.IsRelay(i)).ToList();

                if (!elementLightingSwitchFixtures.Any())
                {
                    return;
                }

                // When relays or dimmers exist, this branch alone applies. It stages returnNumber
                // pairs: a Return wire to all fixtures, and a wire of the chosen type to the
                // relays plus all lighting devices.
                if (elementLightingOrDimmers.Any())
                {
                    var elementReturn = elementLightingSwitchFixtures.ToList();
                    var elementCommand = elementLightingOrDimmers.ToList();
                    elementCommand.AddRange(elementLightingSwitchDevices);

                    var superWireType = GetReturnOrCommand(elementCommand);
                    var returnNumber = GetReturnNumber(swg, elementCommand);

                    var pathReturn = smallGrid.PathElements(elementReturn);
                    var pathCommand = smallGrid.PathElements(elementCommand);
                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWireReturn = new SuperWire(switchSystem, SuperWireType.Return);
                        superWireReturn.AddElements(pathReturn);
                        AddSuperWire(superWireReturn);
                        var superWireCommand = new SuperWire(switchSystem, superWireType);
                        superWireCommand.AddElements(pathCommand);
                        AddSuperWire(superWireCommand);
                    }
                    return;
                }
                else if (elementLightingSensorDevices.Any() && !elementLightingSwitchDevicesNoLoad.Any())
                {
                    var elementComand = elementLightingSwitchFixtures.ToList();
                    elementComand.AddRange(elementLightingSensorDevices);

                    var returnNumber = GetReturnNumber(swg, elementComand);
                    var superWireType = GetReturnOrCommand(elementComand);
                    
                    var pathCommand = smallGrid.PathElements(elementComand);
                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWire = new SuperWire(switchSystem, superWireType);
                        superWire.AddElements(pathCommand);
                        AddSuperWire(superWire);
                    }
                }

                if (elementLightingSwitchDevicesNoLoad.Any())
                {
                    var firstSwitch = elementLightingSwitchDevicesNoLoad.First();
                    var baseSwitchLocation = firstSwitch.GetLocation();
                    // Switches are sorted by distance from the first one, then re-sorted stably by
                    // priority: 10 for the first switch, 5 for four-way, 0 otherwise. For example,
                    // first S1, plain S3 at 2 m and four-way S2 at 5 m become S1, S2, S3.
                    var orderSwitch = elementLightingSwitchDevicesNoLoad.OrderBy(i => i.GetLocation().DistanceTo(baseSwitchLocation)).ToList();
                    orderSwitch = orderSwitch.OrderByDescending(i => i == firstSwitch ? 10 : familySwitchService.Is4Way(i) ? 5 : 0).ToList();

                    var elementLightingOrSwitch = elementLightingSwitchFixtures.ToList();
                    // Only the last switch in that order is joined to the fixtures and sensors by
                    // the lighting wires.
                    var elementLastSwitch = orderSwitch.Last();
                    elementLightingOrSwitch.Add(elementLastSwitch);
                    elementLightingOrSwitch.AddRange(elementLightingSensorDevices);
                    var returnNumber = GetReturnNumber(swg, elementLightingOrSwitch);
                    var superWireType = GetReturnOrCommand(elementLightingOrSwitch);
                    var pathLight = smallGrid.PathElements(elementLightingOrSwitch);
                    for (int i = 0; i < returnNumber; i++)
                    {
                        var superWire = new SuperWire(switchSystem, superWireType);
                        superWire.AddElements(pathLight);
                        AddSuperWire(superWire);
                    }

                    // Each consecutive pair of switches is linked by two Parallel wires per
                    // return. With three switches and returnNumber 1, four Parallel wires are
                    // staged.
                    for (int i = 1; i < orderSwitch.Count; i++)
                    {
                        var switchB = orderSwitch[i - 1];
                        var switchF = orderSwitch[i];
                        var list = new List<Element>() { switchB, switchF };
                        var pathSwitch = smallGrid.PathElements(list);
                        for (int j = 0; j < returnNumber; j++)
                        {
                            {
                                // Way
                                var superWireParallel = new SuperWire(switchSystem, SuperWireType.Parallel);
                                superWireParallel.AddElements(pathSwitch);
                                AddSuperWire(superWireParallel);
                            }
                            {
                                // Return
                                var superWireParallel = new SuperWire(switchSystem, SuperWireType.Parallel);
                                superWireParallel.AddElements(pathSwitch);
                                AddSuperWire(superWireParallel);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The result starts at 1, is replaced by the hot conductor count of the switch system's
        /// electrical system when one exists, and is replaced again by the family's return count
        /// when HasReturn succeeds. For example, 2 hot conductors and a family count of 3 give 3.
        /// </summary>
        private int GetReturnNumber(MEPSystem mepSystem, IEnumerable<Element> elements)
        {
            int returnCount = 1;
            var switchElectricalSystem = mepSystem.GetMEPSystemToElectricalSystem();
            if (switchElectricalSystem != null)
            {
                returnCount = switchElectricalSystem.HotConductorsNumber;
            }

            bool hasReturn = familySwitchService.HasReturn(elements, out int returnFamilyCount);
            if (hasReturn)
            {
                returnCount = returnFamilyCount;
            }

            return returnCount;
        }
        /// <summary>
        /// Return is the default, and Command is chosen only when the family service answers and
        /// reports a command.
        /// </summary>
        private SuperWireType GetReturnOrCommand(IEnumerable<Element> elements)
        {
            var superWireType = SuperWireType.Return;
            bool hasCommand = false;

            if (familySwitchService.HasCommand(elements, out hasCommand))
            {
                if (hasCommand)
                {
                    superWireType = SuperWireType.Command;
                }
            }

            return superWireType;
        }

        /// <summary>
        /// Stages one wire of the given type per hot conductor of the switch system's electrical
        /// system, or a single wire when there is none. The family return count used by
        /// GetReturnNumber is not applied here.
        /// </summary>
        private void AddSwitchWire(Element switchSystem, IList<Element> pathR, SuperWireType superWireType)
        {
            var swg = switchSystem as MEPSystem;
            int pathRCount = 1;
            var switchElectricalSystem = swg.GetMEPSystemToElectricalSystem();
            if (switchElectricalSystem != null)
            {
                pathRCount = switchElectricalSystem.HotConductorsNumber;
            }

            for (int i = 0; i < pathRCount; i++)
            {
                var superWire = new SuperWire(switchSystem, superWireType);
                superWire.AddElements(pathR);
                AddSuperWire(superWire);
            }
        }

        /// <summary>
        /// AddSuperWire
        /// </summary>
        /// <param name="superWire"></param>
        public void AddSuperWire(SuperWire superWire)
        {
            if (superWire.ElectricalSystem != null && superWire.Length() > 0)
            {
                this.AddSuperWireTemp.Add(superWire);
            }
        }

        /// <summary>
        /// GetSuperWireDictionary
        /// </summary>
        /// <param name="superWireCollection"></param>
        /// <returns></returns>
        private Dictionary<ElementId, List<SuperWire>> GetSuperWireDictionary(IEnumerable<SuperWire> superWireCollection)
        {
            var superWireDictionary = new Dictionary<ElementId, List<SuperWire>>();
            foreach (var superWire in superWireCollection)
            {
                foreach (var paths in superWire.ElementIds)
                {
                    if (superWireDictionary.ContainsKey(paths))
                    {
                        var internalList = superWireDictionary[paths];
                        if (!internalList.Contains(superWire))
                        {
                            internalList.Add(superWire);
                        }
                    }
                    else
                    {
                        superWireDictionary.Add(paths, new List<SuperWire>() { superWire });
                    }
                }
            }

            return superWireDictionary;
        }

        /// <summary>
        /// Dictionary
        /// </summary>
        /// <returns></returns>
        public Dictionary<ElementId, List<SuperWire>> Dictionary()
        {
            return GetSuperWireDictionary(SuperWireCollection);
        }

        /// <summary>
        /// RemoveWiresSharedGround
        /// </summary>
        /// <param name="internalDictionary"></param>
        private void RemoveWiresSharedGround(Dictionary<ElementId, List<SuperWire>> internalDictionary)
        {
            foreach (var item in internalDictionary.ToList())
            {
                var idElement = item.Key;
                var elements = item.Value;
                elements = elements.Where(w => w.IsTypeNull() == false).ToList();

                {
                    var ground = elements.Where(w => w.IsTypeGround() && w.ElectricalSystem.GetWireShareGround()).ToList();
                    if (ground.Count > 1)
                    {
                        // The second OrderByDescending becomes the main key, and because the sort
                        // is stable, the start slot orders ties. The ground wire kept at this
                        // element has the highest SizeNameCompare and, among equals, the highest
                        // GetStartSlot; the others lose this element id.
                        foreach (SuperWire wire in ground.OrderByDescending(w => w.GetStartSlot()).OrderByDescending(w => w.SizeNameCompare()).Skip(1))
                        {
                            wire.ElementIds.Remove(idElement);
                        }
                    }
                }

                {
                    var data = elements.Where(w => w.IsTypeData() && w.ElectricalSystem.GetWireShareGround()).ToList();
                    if (data.Any())
                    {
                        // Data wires are grouped by wire type name. In each group with more than
                        // one wire, the first one in staging order keeps the element, and each of
                        // the others loses it and has ResetString called.
                        foreach (var dataElement in data.GroupBy(w => w.WireTypeName()).ToDictionary(f => f.Key, f => f.ToList()))
                        {
                            string type = dataElement.Key;
                            var groups = dataElement.Value;

                            if (groups.Count > 1)
                            {
                                foreach (var wire in groups.Skip(1))
                                {
                                    wire.ElementIds.Remove(idElement);
                                    wire.ResetString();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Keeps the diagram parameters of power circuits consistent with each other.
 * AddElectricalSystemParameters registers the fourteen parameter definitions in a document,
 * UpdateElectricalSystem tidies one circuit, and UpdateElectricalSystems aligns whole groups. Per
 * circuit, the DR entries are cleared or defaulted first, then the DPS entries, and
 * DIUpdateElectricalSystem runs last. For groups, GroupDRs keys circuits by their DR_Group number;
 * the group pass then copies type, protection, current, poles and DR_DI values from the leading
 * circuit to every member, and drFind rounds a summed load up to a fixed current step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    public partial class Parameters
    {
        /// <summary>
        /// AddElectricalSystemParameters
        /// </summary>
        internal static void AddElectricalSystemParameters(Document doc)
        {
            // Create runs for each definition in the order GetDiagramUnitParameters lists them.
            var list = GetDiagramUnitParameters();
            foreach (var prameter in list)
            {
                prameter.Create(doc);
            }
        }

        /// <summary>
        /// UpdateElectricalSystem
        /// </summary>
        public static void UpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            // Any other system type is left untouched, so none of its diagram values are cleared
            // or defaulted.
            if (electricalSystem.SystemType != ElectricalSystemType.PowerCircuit)
                return;

            // DPSUpdateElectricalSystem runs before DIUpdateElectricalSystem, so it reads
            // DI_Current as it stood when this call began.
            DRUpdateElectricalSystem(electricalSystem);
            DPSUpdateElectricalSystem(electricalSystem);
            DIUpdateElectricalSystem(electricalSystem);
        }

        /// <summary>
        /// Aligns each group of circuits sharing a DR_Group number above zero; circuits that
        /// GroupDRs left under negative keys, and any with key zero, are skipped.
        /// </summary>
        public static void UpdateElectricalSystems(List<ElectricalSystem> electricalSystems)
        {
            var groups = GroupDRs(electricalSystems);
            foreach (var kvp in groups)
            {
                if (kvp.Key <= 0) continue;
                
                // The parameter is reused to hold the current group's members; the caller's list
                // itself is not changed.
                electricalSystems = kvp.Value;

                double EACurrent = 0;
                double EACurrentA = 0;
                double EACurrentB = 0;
                double EACurrentC = 0;
                double EARating = 0;
                int neutralConductorsNumber = 0;
                foreach (var circuit in electricalSystems)
                {
                    // Ratings are rounded up before taking the maximum, so ratings of 15.2 and 20
                    // give 20, while a lone 15.2 gives 16.
                    EARating = Math.Max(EARating, Math.Ceiling(circuit.Rating));
                    EACurrent += circuit.ApparentCurrent;
                    EACurrentA += circuit.ApparentCurrentPhaseA;
                    EACurrentB += circuit.ApparentCurrentPhaseB;
                    EACurrentC += circuit.ApparentCurrentPhaseC;
                    neutralConductorsNumber = Math.Max(neutralConductorsNumber, circuit.GetNeutralConductorsNumber());

                    // Empty type and protection values get their defaults here, before the leading
                    // circuit is picked below, so its type and protection are read after defaults
                    // are applied.
                    if (circuit.DR_Type().IsValueClear())
                        circuit.DR_Type().ValueDefault();

                    if (circuit.DR_Protection().IsValueClear())
                        circuit.DR_Protection().ValueDefault();
                }
                // Poles are the largest neutral conductor count in the group plus one for each
                // phase whose summed apparent current is above zero; one neutral with load on
                // phases A and B gives 3.
                int poles = neutralConductorsNumber;
                if (EACurrentA > 0) poles++;
                if (EACurrentB > 0) poles++;
                if (EACurrentC > 0) poles++;

                // The member with the highest DR_Current leads the group; GroupBy yields no empty
                // groups, so FirstOrDefault returns a circuit here.
                var circuitWithOptions = electricalSystems.OrderByDescending(e => e.DR_Current().Value).FirstOrDefault();

                string circuitType = circuitWithOptions.DR_Type().Value;
                double circuitProtection = circuitWithOptions.DR_Protection().Value;
                double circuitCurrent = circuitWithOptions.DR_Current().Value;

                // Separately, the member with the highest DR_DI_Current supplies the DR_DI values.
                var CircuitDISName = electricalSystems.OrderByDescending(e => e.DR_DI_Current().Value).FirstOrDefault();
                double circuitDISCurrent = CircuitDISName.DR_DI_Current().Value;
                double circuitDISShortCircuit = CircuitDISName.DR_DI_Short_Circuit().Value;
                var circuitDISType = CircuitDISName.DR_DI_Type().Value;

                foreach (var circuit in electricalSystems)
                {
                    // An empty type, or a protection of zero or less, from the leading circuit is
                    // not copied, so each member keeps its own value.
                    if (circuitType != "")
                        circuit.DR_Type().Value = circuitType;

                    if (circuitProtection > 0)
                        circuit.DR_Protection().Value = circuitProtection;

                    circuit.DR_Poles().Value = poles;

                    var circuitCurrentParameter = circuit.DR_Current();
                    // A member with no current of its own gets a drFind step for the larger of the
                    // group's summed apparent current and its highest rounded rating. For example,
                    // currents 12 and 18 with a top rating of 20 give 30, which becomes 40. A
                    // member that already has a current takes the leader's, the largest in the
                    // group.
                    if (circuitCurrentParameter.Value <= 0)
                    {
                        EACurrent = Math.Max(EACurrent, EARating);
                        circuitCurrentParameter.Value = drFind(EACurrent);
                    }
                    else
                    {
                        circuitCurrentParameter.Value = circuitCurrent;
                    }

                    var latestDISCurrentParameter = circuit.DR_DI_Current();
                    var latestDISShortCurrentParameter = circuit.DR_DI_Short_Circuit();
                    var latestDISTypeParameter = circuit.DR_DI_Type();


                    // DR_DI values are shared only when the member ends with a current above zero
                    // and the group has more than one circuit; a single-circuit group, or a load
                    // that drFind maps to 0, clears them.
                    if (circuitCurrentParameter.Value > 0 && electricalSystems.Count > 1)
                    {
                        latestDISCurrentParameter.Value = circuitDISCurrent;
                        latestDISShortCurrentParameter.Value = circuitDISShortCircuit;
                        latestDISTypeParameter.Value = circuitDISType;
                    }
                    else
                    {
                        latestDISCurrentParameter.ValueClear();
                        latestDISShortCurrentParameter.ValueClear();
                        latestDISTypeParameter.ValueClear();
                    }
                }
            }
        }

        public static Dictionary<int, List<ElectricalSystem>> GroupDRs(List<ElectricalSystem> circuits)
        {
            // Circuits in the electrical internal circuits category, and any whose DR_Group is
            // zero or less, are keyed by the negated StartSlot. They stay apart from numbered
            // groups unless two share a slot; all others are keyed by their DR_Group number.
            return circuits.GroupBy(e =>
            {
                int key = -e.StartSlot;
                if (!e.IsCategoryElectricalInternalCircuits())
                {
                    var parameterGroup = e.DR_Group();
                    if (parameterGroup.Value > 0)
                    {
                        key = parameterGroup.Value;
                    }
                }
                // After sorting by key, the stable second OrderBy sorts by the first member's
                // StartSlot, so groups that start at the same slot keep key order.
                return key;
            }).ToDictionary(f => f.Key, f => f.ToList()).OrderBy(p => p.Key).OrderBy(p => p.Value.FirstOrDefault().StartSlot).ToDictionary(i => i.Key, i => i.Value);
        }

        private static bool IsDIElectricalSystem(ElectricalSystem electricalSystem)
        {
            var latestDISCurrentParameter = electricalSystem.DI_Current();
            if (latestDISCurrentParameter.Value > 0)
            {
                return false;
            }
            return true;
        }

        private static double disjuntorFind(double current)
        {
            var list = new double[]
            {
                10, 16, 20, 25, 32, 40, 50, 63, 70, 80, 100, 125, 150, 200, 225, 250, 300, 350, 400, 500, 600, 800, 1000
            };

            double value = 0;
            foreach (var item in list)
            {
                if (current <= item)
                {
                    value = item;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// A DR_Group of zero or less clears every DR and DR_DI entry, taking the circuit out of
        /// grouping. With a group, empty DR entries are defaulted only when DR_Current is above
        /// zero.
        /// </summary>
        private static void DRUpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            var parameterGroup = electricalSystem.DR_Group();
            var parameterCurrent = electricalSystem.DR_Current();
            var parameterType = electricalSystem.DR_Type();
            var parameterProtection = electricalSystem.DR_Protection();
            var parameterPoles = electricalSystem.DR_Poles();

            if (parameterGroup.Value <= 0)
            {
                parameterGroup.ValueClear();
                parameterCurrent.ValueClear();
                parameterType.ValueClear();
                parameterProtection.ValueClear();
                parameterPoles.ValueClear();
            }
            else if (parameterCurrent.Value > 0)
            {
                if (parameterCurrent.IsValueClear())
                    parameterCurrent.ValueDefault();

                if (parameterType.IsValueClear())
                    parameterType.ValueDefault();

                if (parameterProtection.IsValueClear())
                    parameterProtection.ValueDefault();

                if (parameterPoles.IsValueClear())
                    parameterPoles.ValueDefault();
            }

            var parameterDICurrent = electricalSystem.DR_DI_Current();
            var parameterDIShortCircuit = electricalSystem.DR_DI_Short_Circuit();
            var parameterDIType = electricalSystem.DR_DI_Type();

            // With a group, the DR_DI short circuit and type are defaulted only while
            // DR_DI_Current is above zero; otherwise all three DR_DI entries are cleared.
            if (parameterGroup.Value <= 0)
            {
                parameterDICurrent.ValueClear();
                parameterDIShortCircuit.ValueClear();
                parameterDIType.ValueClear();
            }
            else if (parameterDICurrent.Value > 0)
            {
                if (parameterDIShortCircuit.IsValueClear())
                    parameterDIShortCircuit.ValueDefault();

                if (parameterDIType.IsValueClear())
                    parameterDIType.ValueDefault();
            }
            else
            {
                parameterDICurrent.ValueClear();
                parameterDIShortCircuit.ValueClear();
                parameterDIType.ValueClear();
            }
        }

        internal static bool IsDIDR(ElectricalSystem electricalSystem)
        {
            var DI_Current = electricalSystem.DR_DI_Current();
            if (DI_Current.Value > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Returns the smallest of the steps 25, 40, 63 and 80 that is at least the given current,
        /// so 30 gives 40 and 63 gives 63; above 80 no step matches and 0 is returned.
        /// </summary>
        private static double drFind(double current)
        {
            var list = new[]
            {
                25, 40, 63, 80
            };

            double value = 0;
            foreach (var item in list)
            {
                if (current <= item)
                {
                    value = item;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Only a panel keeps a DPS_Current: it gets a default when it has none and DI_Current is
        /// zero or less, while a non-panel has it cleared. Once the current is zero or less, type
        /// and voltage are cleared with it; otherwise empty ones are defaulted.
        /// </summary>
        private static void DPSUpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            var parameterGroup = electricalSystem.DI_Current();
            var parameterCurrent = electricalSystem.DPS_Current();
            var parameterType = electricalSystem.DPS_Type();
            var parameterVoltage = electricalSystem.DPS_Voltage();

            if (parameterGroup.Value <= 0 && electricalSystem.IsPanel() && parameterCurrent.Value <= 0)
            {
                parameterCurrent.ValueDefault();
            }
            if (electricalSystem.IsPanel() == false)
            {
                parameterCurrent.ValueClear();
            }

            if (parameterCurrent.Value <= 0)
            {
                parameterCurrent.ValueClear();
                parameterType.ValueClear();
                parameterVoltage.ValueClear();
            }
            else
            {
                if (parameterType.IsValueClear())
                    parameterType.ValueDefault();

                if (parameterVoltage.IsValueClear())
                    parameterVoltage.ValueDefault();
            }
        }

        /// <summary>
        /// Returns false for null instead of reading parameters.
        /// </summary>
        public static bool IsDPS(ElectricalSystem electricalSystem)
        {
            if (electricalSystem is null)
                return false;

            var parameterCurrent = electricalSystem.DPS_Current();
            if (parameterCurrent.Value > 0)
                return true;

            return false;
        }

        /// <summary>
        /// A new list is built on each call, holding the fourteen definitions in the order
        /// AddElectricalSystemParameters creates them.
        /// </summary>
        public static List<IUnitParameter> GetDiagramUnitParameters()
        {
            return new List<IUnitParameter>()
            {
                Extensions.Parameters.DI_Current,
                Extensions.Parameters.DI_Type,
                Extensions.Parameters.DI_Short_Circuit,
                Extensions.Parameters.DR_Group,
                Extensions.Parameters.DR_Current,
                Extensions.Parameters.DR_Type,
                Extensions.Parameters.DR_Protection,
                Extensions.Parameters.DR_Poles,
                Extensions.Parameters.DR_DI_Current,
                Extensions.Parameters.DR_DI_Type,
                Extensions.Parameters.DR_DI_Short_Circuit,
                Extensions.Parameters.DPS_Current,
                Extensions.Parameters.DPS_Voltage,
                Extensions.Parameters.DPS_Type,
            };
        }
    }
}

/*
 * Fills and keeps consistent a fixed set of diagram parameters on power circuits. CreateParameters
 * registers the list from GetDiagramUnitParameters on a document. UpdateElectricalSystem then
 * tidies one circuit: it clears or defaults its DR and DR_DI values by group number, sets up its
 * DPS values, and sizes its DR current from a standard rating table. UpdateElectricalSystems works
 * across circuits. It buckets them with GroupDRs, and for each group with a positive number it
 * syncs the DR type, protection, poles, current and DR_DI values from reference members. Every
 * value goes through the factories in CircuitParameterHelpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    public class Parameters
    {
        /// <summary>
        /// Threshold below which a DR current counts as unset, so a value such as 1e-9 still
        /// triggers recomputation.
        /// </summary>
        private const double Tolerance = 1e-06;

        /// <summary>
        /// Creates the parameters in the order GetDiagramUnitParameters lists them.
        /// </summary>
        internal static void CreateParameters(Autodesk.Revit.DB.Document document)
        {
            var unitParameters = GetDiagramUnitParameters();

            foreach (var parameter in unitParameters)
            {
                parameter.Create(document);
            }
        }

        /// <summary>
        /// Only power circuits are touched. The group step runs first, so that an ungrouped circuit
        /// has its DR values cleared before the DPS and DR sizing steps.
        /// </summary>
        public static void UpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            if (electricalSystem.SystemType != ElectricalSystemType.PowerCircuit)
                return;

            Update_DR_Group_Parameters(electricalSystem);
            Update_DPS_Parameters(electricalSystem);
            Update_DR_Parameters(electricalSystem);
        }

        public static void UpdateElectricalSystems(List<ElectricalSystem> electricalSystems)
        {
            // Circuits whose key is zero or negative are ungrouped and skipped, because
            // GetGroupNumber gives them the negated start slot as their key.
            foreach (var group in GroupDRs(electricalSystems))
            {
                if (group.Key <= 0)
                    continue;
                // Rebinding the parameter does not disturb the outer loop, since GroupDRs has
                // already built the full dictionary.
                electricalSystems = group.Value;

                double DI_Current = 0;
                double DI_Current_Phace_A = 0;
                double DI_Current_Phace_B = 0;
                double DI_Current_Phace_C = 0;

                int neutralSize = 0;
                double BreakerRating = 0;

                foreach (var item in electricalSystems)
                {
                    // The breaker floor is the largest rating in the group, rounded up; for
                    // example, ratings 15.2 and 20 give 20.
                    BreakerRating = Math.Max(BreakerRating, Math.Ceiling(item.Rating));

                    // Sum DI_Current
                    DI_Current += item.ApparentCurrent;
                    DI_Current_Phace_A += item.ApparentCurrentPhaseA;
                    DI_Current_Phace_B += item.ApparentCurrentPhaseB;
                    DI_Current_Phace_C += item.ApparentCurrentPhaseC;

                    // Each circuit adds at most one neutral, and the Max keeps the group's neutral
                    // count at 0 or 1.
                    int ElectricalSystem_NeutralSizeAdditional = item.GetNeutralConductorsNumber() > 0 ? 1 : 0;
                    neutralSize = Math.Max(neutralSize, ElectricalSystem_NeutralSizeAdditional);

                    // DR Parameters
                    if (item.DrTypeFactory().IsValueClear()) item.DrTypeFactory().ValueDefault();
                    if (item.DrProtectionFactory().IsValueClear()) item.DrProtectionFactory().ValueDefault();
                }

                int ElectricalSystem_GroupNeutralSizeAdditional = neutralSize;
                // Add a pole for each phase with current
                if (DI_Current_Phace_A > 0) ElectricalSystem_GroupNeutralSizeAdditional++;
                if (DI_Current_Phace_B > 0) ElectricalSystem_GroupNeutralSizeAdditional++;
                if (DI_Current_Phace_C > 0) ElectricalSystem_GroupNeutralSizeAdditional++;

                // Update DR for all circuits of the group
                var referenceSystem = electricalSystems.OrderByDescending(e => e.DrCurrentFactory().Value).FirstOrDefault();
                var referenceType = referenceSystem.DrTypeFactory().Value;
                var refenceProtection = referenceSystem.DrProtectionFactory().Value;
                var refenceAmpacity = referenceSystem.DrCurrentFactory().Value;

                // DR_DI values come from a separate reference: the member with the largest DR_DI
                // current.
                var referenceSystemA = electricalSystems.OrderByDescending(e => e.DrDiCurrentFactory().Value).FirstOrDefault();
                var refenceCurrent = referenceSystemA.DrDiCurrentFactory().Value;
                var refenceShortCircuit = referenceSystemA.DrDiShortCircuitFactory().Value;
                var refenceType_DR_DI = referenceSystemA.DrDiTypeFactory().Value;

                foreach (var electricalSystem in electricalSystems)
                {
                    // DR Parameters
                    if (referenceType != StringTable.Text9())
                    {
                        electricalSystem.DrTypeFactory().Value = referenceType;
                    }

                    if (refenceProtection > 0)
                    {
                        electricalSystem.DrProtectionFactory().Value = refenceProtection;
                    }

                    electricalSystem.DrPolesFactory().Value = ElectricalSystem_GroupNeutralSizeAdditional;

                    // DR Current
                    var DR_Current = electricalSystem.DrCurrentFactory();
                    // An unset DR current is sized from the larger of the group's summed current
                    // and its breaker floor. For example, a sum of 18 with a floor of 20 gives 20,
                    // which is bucketed to 25. DI_Current keeps this maxed value for later
                    // members.
                    if (DR_Current.Value <= Tolerance)
                    {
                        // DR_Current need to be update
                        DI_Current = Math.Max(DI_Current, BreakerRating);
                        DR_Current.Value = GetDR_Current_Max(DI_Current);
                    }
                    else
                    {
                        // An already set DR current is overwritten with the group's largest DR
                        // current, so all members end up equal.
                        DR_Current.Value = refenceAmpacity;
                    }

                    // DR_DI Parameters
                    var DR_DI_Current = electricalSystem.DrDiCurrentFactory();
                    var DR_DI_Short_Circuit = electricalSystem.DrDiShortCircuitFactory();
                    var DR_DI_Type = electricalSystem.DrDiTypeFactory();

                    // DR_DI values are shared only when the group has more than one circuit and
                    // this circuit has a DR current; a lone circuit has them cleared.
                    bool isDRGroup = DR_Current.Value > Tolerance && electricalSystems.Count > 1;
                    if (isDRGroup)
                    {
                        DR_DI_Current.Value = refenceCurrent;
                        DR_DI_Short_Circuit.Value = refenceShortCircuit;
                        DR_DI_Type.Value = refenceType_DR_DI;
                    }
                    else
                    {
                        DR_DI_Current.ValueClear();
                        DR_DI_Short_Circuit.ValueClear();
                        DR_DI_Type.ValueClear();
                    }
                }
            }
        }

        public static Dictionary<int, List<ElectricalSystem>> GroupDRs(List<ElectricalSystem> circuits)
        {
            // The first dictionary orders keys numerically. The result is then re-sorted by the
            // start slot of each group's first member, so iteration follows panel slot order (for
            // example, slots 1, 3 and a group starting at 5).
            var result = circuits
                .GroupBy(d => GetGroupNumber(d))
                .Select(g => (Key: g.Key, Val: g.ToList()))
                .OrderBy(d => d.Key)
                .ToDictionary(d => d.Key, d => d.Val)
                .OrderBy(d => d.Value.FirstOrDefault().StartSlot)
                .ToDictionary(d => d.Key, d => d.Value);
            return result;
        }

        private static int GetGroupNumber(ElectricalSystem electricalSystem)
        {
            // Falls back to the negated start slot, which makes every ungrouped circuit its own
            // group. Circuits passing IsCategoryEleven always take this fallback, even when they
            // have a DR group.
            int group = -electricalSystem.StartSlot;
            if (!CategoryChecks.IsCategoryEleven(electricalSystem))
            {
                var DR_Group = electricalSystem.DrGroupFactory();
                if (DR_Group.Value > 0)
                    group = DR_Group.Value;
            }
            return group;
        }

        /// <summary>
        /// Returns true only when the DI current is zero or negative.
        /// </summary>
        private static bool IsElectricalSystem_NotConfigured(ElectricalSystem electricalSystem)
        {
            if (electricalSystem.DiCurrentFactory().Value > 0) return false;

            return true;
        }

        /// <summary>
        /// Returns the smallest standard rating that is at least the input: 17 gives 20, 0 gives
        /// 10, and anything above 1000 finds no match and gives 0.
        /// </summary>
        private static double GetDR_Current(double value)
        {
            double[] currents = new double[] { 10, 16, 20, 25, 32, 40, 50, 63, 70, 80, 100, 125, 150, 200, 225, 250, 300, 350, 400, 500, 600, 800, 1000 };

            double result = 0;
            foreach (var item in currents)
            {
                if (value <= item)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// With no positive group, every DR and DR_DI value is cleared. With a group and a positive
        /// DR current, any cleared DR value is restored to its default.
        /// </summary>
        private static void Update_DR_Group_Parameters(ElectricalSystem electricalSystem)
        {
            var DR_Group = electricalSystem.DrGroupFactory();
            var DR_Current = electricalSystem.DrCurrentFactory();
            var DR_Type = electricalSystem.DrTypeFactory();
            var DR_Protection = electricalSystem.DrProtectionFactory();
            var DR_Poles = electricalSystem.DrPolesFactory();

            if (DR_Group.Value <= 0)
            {
                DR_Group.ValueClear();
                DR_Current.ValueClear();
                DR_Type.ValueClear();
                DR_Protection.ValueClear();
                DR_Poles.ValueClear();
            }
            else if (DR_Current.Value > 0)
            {
                if (DR_Current.IsValueClear())
                    DR_Current.ValueDefault();
                if (DR_Type.IsValueClear())
                    DR_Type.ValueDefault();
                if (DR_Protection.IsValueClear())
                    DR_Protection.ValueDefault();
                if (DR_Poles.IsValueClear())
                    DR_Poles.ValueDefault();
            }

            var DR_DI_Current = electricalSystem.DrDiCurrentFactory();
            var DR_DI_Short_Circuit = electricalSystem.DrDiShortCircuitFactory();
            var DR_DI_Type = electricalSystem.DrDiTypeFactory();

            // This second group check returns early after clearing the DR_DI values, so the DR_DI
            // defaulting below applies only to grouped circuits.
            if (DR_Group.Value <= 0)
            {
                DR_DI_Current.ValueClear();
                DR_DI_Short_Circuit.ValueClear();
                DR_DI_Type.ValueClear();
                return;
            }

            // DR_DI short circuit and type are defaulted only while a DR_DI current exists;
            // otherwise all three DR_DI values are cleared.
            if (DR_DI_Current.Value > 0)
            {
                if (DR_DI_Short_Circuit.IsValueClear())
                    DR_DI_Short_Circuit.ValueDefault();
                if (DR_DI_Type.IsValueClear())
                    DR_DI_Type.ValueDefault();
            }
            else
            {
                DR_DI_Current.ValueClear();
                DR_DI_Short_Circuit.ValueClear();
                DR_DI_Type.ValueClear();
            }
        }

        internal static bool HasDrDiCurrent(ElectricalSystem electricalSystem)
        {
            return electricalSystem.DrDiCurrentFactory().Value > 0;
        }

        /// <summary>
        /// Uses a narrower table than GetDR_Current: 30 gives 40, 80 gives 80, and anything above
        /// 80 gives 0.
        /// </summary>
        private static double GetDR_Current_Max(double value)
        {
            double[] currents = new double[] { 25, 40, 63, 80 };

            double result = 0;
            foreach (var item in currents)
            {
                if (value <= item)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        private static void Update_DR_Parameters(ElectricalSystem electricalSystem)
        {
            var DI_Current = electricalSystem.DiCurrentFactory();
            // The DR current is derived from the circuit's DI current through the standard table;
            // for example, a DI current of 33 becomes 40.
            var DR_HasValue = electricalSystem.DrCurrentFactory().UpdateStringValue(GetDR_Current(DI_Current.Value));
        }

        private static void Update_DPS_Parameters(ElectricalSystem electricalSystem)
        {
            var DI_Current = electricalSystem.DiCurrentFactory();
            var DPS_Current = electricalSystem.DpsCurrentFactory();
            var DPS_Type = electricalSystem.DpsTypeFactory();
            var DPS_Voltage = electricalSystem.DpsVoltageFactory();

            // A circuit with no DI current that feeds a panel gets a default DPS current. A
            // circuit without a panel instance has its DPS current cleared in the next step.
            if (DI_Current.Value <= 0 && ElectricalSystemExtensions.HasPanelInstance(electricalSystem) && DPS_Current.Value <= 0)
            {
                DPS_Current.ValueDefault();
            }

            if (!ElectricalSystemExtensions.HasPanelInstance(electricalSystem))
            {
                DPS_Current.ValueClear();
            }

            // This check comes after the defaulting step, so a default that sets a positive
            // current keeps the DPS values. A zero or negative current clears all three.
            if (DPS_Current.Value <= 0)
            {
                DPS_Current.ValueClear();
                DPS_Type.ValueClear();
                DPS_Voltage.ValueClear();
                return;
            }

            if (DPS_Type.IsValueClear())
                DPS_Type.ValueDefault();

            if (DPS_Voltage.IsValueClear())
                DPS_Voltage.ValueDefault();
        }

        /// <summary>
        /// A null circuit counts as not a DPS; otherwise the result depends only on the DPS current
        /// being positive.
        /// </summary>
        public static bool IsDPS(ElectricalSystem electricalSystem)
        {
            if (electricalSystem == null)
                return false;
            if (electricalSystem.DpsCurrentFactory().Value > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns a new list of fourteen definitions on each call: three DI, eight DR and DR_DI,
        /// and three DPS.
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

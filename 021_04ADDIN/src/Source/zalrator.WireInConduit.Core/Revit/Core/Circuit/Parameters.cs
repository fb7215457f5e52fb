/*
 * Creates and keeps consistent the DI, DR, DR_DI and DPS diagram parameters on electrical
 * circuits. AddElectricalSystemParameters registers the fixed list from GetDiagramUnitParameters
 * in a document. Per-circuit updates clear or default each family's values depending on a
 * controlling value: DR_Group for DR, DR_DI_Current for DR_DI, and DPS_Current for DPS.
 * UpdateElectricalSystems then works on groups from GroupDRs, so that every circuit sharing a
 * positive DR_Group gets the same type, protection, poles, DR current and DR_DI values.
 */
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    public partial class Parameters
    {
        /// <summary>
        /// Tolerance
        /// </summary>
        private const double Tolerance = 0.000001;

        /// <summary>
        /// Add Electrical System Parameters
        /// </summary>
        internal static void AddElectricalSystemParameters(Autodesk.Revit.DB.Document doc)
        {
            // A new list of fourteen definitions is built on each call, and each one is created in
            // the given document.
            var unitParameters = GetDiagramUnitParameters();
            foreach (var unitParameter in unitParameters)
            {
                unitParameter.Create(doc);
            }
        }

        #region UpdateElectricalSystem

        /// <summary>
        /// Update Electrical System
        /// </summary>
        public static void UpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            // Circuits that are not power circuits are left untouched. The DR step runs first,
            // then DPS, then DI.
            if (electricalSystem.SystemType != ElectricalSystemType.PowerCircuit) return;

            DRUpdateElectricalSystem(electricalSystem);
            DPSUpdateElectricalSystem(electricalSystem);
            DIUpdateElectricalSystem(electricalSystem);
        }

        #endregion

        /// <summary>
        /// Update Electrical Systems Using DR_Group
        /// </summary>
        public static void UpdateElectricalSystems(List<ElectricalSystem> electricalSystems)
        {
            // The dictionary is built before the loop, so reassigning electricalSystems below only
            // narrows the inner loops to the current group. Keys of zero or below are slot-based
            // groups without a DR_Group, and they are skipped.
            foreach (var pair in GroupDRs(electricalSystems))
            {
                if (pair.Key > 0)
                {

                    electricalSystems = pair.Value;

                    double totalCurrent = 0;
                    double totalCurrentA = 0;
                    double totalCurrentB = 0;
                    double totalCurrentC = 0;

                    double maxCurrentRating = 0;
                    
                    int maxNeutralConductorsNumber = 0;

                    foreach (var e in electricalSystems)
                    {
                        // The rating is rounded up before comparing, so ratings of 15.2 and 20
                        // give 20.
                        maxCurrentRating = System.Math.Max(maxCurrentRating, System.Math.Ceiling(e.Rating));
                        totalCurrent += e.ApparentCurrent;
                        totalCurrentA += e.ApparentCurrentPhaseA;
                        totalCurrentB += e.ApparentCurrentPhaseB;
                        totalCurrentC += e.ApparentCurrentPhaseC;

                        // Any member with at least one neutral conductor adds a single pole for
                        // the whole group.
                        int neutralConductorsNumber = e.GetNeutralConductorsNumber() > 0 ? 1 : 0;
                        maxNeutralConductorsNumber = System.Math.Max(maxNeutralConductorsNumber, neutralConductorsNumber);
                        if (e.DR_Type().IsValueClear()) e.DR_Type().ValueDefault();
                        if (e.DR_Protection().IsValueClear()) e.DR_Protection().ValueDefault();
                    }

                    // Each phase that carries current in some member adds one pole. For example,
                    // circuits on A and B with a neutral give 1 + 2 = 3 poles.
                    int poles = maxNeutralConductorsNumber;
                    if (totalCurrentA > 0) poles++;
                    if (totalCurrentB > 0) poles++;
                    if (totalCurrentC > 0) poles++;

                    // The group holds at least one circuit, so the one with the highest DR_Current
                    // is never null. Its type, protection and current become the group's values.
                    var firstElectrical = electricalSystems.OrderByDescending((e) => e.DR_Current().Value).FirstOrDefault();
                    var firstType = firstElectrical.DR_Type().Value;
                    var firstProtection = firstElectrical.DR_Protection().Value;
                    var firstDrCurrent = firstElectrical.DR_Current().Value;

                    // The DR_DI values come from the member with the highest DR_DI_Current, which
                    // may be a different circuit.
                    var firstDiCurrentElectrical = electricalSystems.OrderByDescending((e) => e.DR_DI_Current().Value).FirstOrDefault();
                    var firstDicurrent = firstDiCurrentElectrical.DR_DI_Current().Value;
                    var firstShortCircuit = firstDiCurrentElectrical.DR_DI_Short_Circuit().Value;
                    var firstDiType = firstDiCurrentElectrical.DR_DI_Type().Value;

                    foreach (var e in electricalSystems)
                    {
                        // An empty type and a zero protection are not propagated, so members keep
                        // their own values in those cases.
                        if (firstType != "") e.DR_Type().Value = firstType;
                        if (firstProtection > 0) e.DR_Protection().Value = firstProtection;
                        e.DR_Poles().Value = poles;

                        var paramDR_Current = e.DR_Current();
                        // An unset DR current is sized from the larger of the summed apparent
                        // current and the highest rating. maxCurrentRating is overwritten here and
                        // carries over to later members. For example, a total of 30 with a rating
                        // of 20 gives drFind(30) = 40.
                        if (paramDR_Current.Value <= Tolerance)
                        {
                            maxCurrentRating = System.Math.Max(totalCurrent, maxCurrentRating);
                            paramDR_Current.Value = drFind(maxCurrentRating);
                        }
                        else
                        {
                            paramDR_Current.Value = firstDrCurrent;
                        }

                        var paramDR_DI_Current = e.DR_DI_Current();
                        var paramDR_DI_Short_Circuit = e.DR_DI_Short_Circuit();
                        var paramDR_DI_Type = e.DR_DI_Type();
                        // DR_DI values are shared only when the group has more than one circuit
                        // and a positive DR current. Otherwise, including when drFind returned 0,
                        // they are cleared.
                        if (paramDR_Current.Value > Tolerance && electricalSystems.Count > 1)
                        {
                            paramDR_DI_Current.Value = firstDicurrent;
                            paramDR_DI_Short_Circuit.Value = firstShortCircuit;
                            paramDR_DI_Type.Value = firstDiType;
                        }
                        else
                        {
                            paramDR_DI_Current.ValueClear();
                            paramDR_DI_Short_Circuit.ValueClear();
                            paramDR_DI_Type.ValueClear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Group DR
        /// </summary>
        public static Dictionary<int, List<ElectricalSystem>> GroupDRs(List<ElectricalSystem> circuits)
        {
            // Each circuit is keyed by its negated StartSlot unless it is not an internal circuit
            // and has a positive DR_Group. Circuits sharing a slot therefore fall into the same
            // negative key.
            var drList = circuits.
                GroupBy(e =>
                {
                    var groupKey = - e.StartSlot;

                    if (!e.IsCategoryElectricalInternalCircuits())
                    {
                        var drGroup = e.DR_Group();
                        if (drGroup.Value > 0)
                        {
                            groupKey = drGroup.Value;
                        }
                    }

                    return groupKey;
                }).
                ToDictionary(f => f.Key, f => f.ToList()).
                ToList()
                .OrderBy(p => p.Key)
                .OrderBy(i => i.Value.FirstOrDefault().StartSlot)
                .ToDictionary(i => i.Key, i => i.Value);
            return drList;
        }

        #region IsDIElectricalSystem

        private static bool IsDIElectricalSystem(ElectricalSystem electricalSystem)
        {
            // Returns false when DI_Current is positive, and true when it is zero or less.
            if (electricalSystem.DI_Current().Value > 0) return false;
            return true;
        }

        #endregion

        #region disjuntorFind

        /// <summary>
        /// disjuntorFind
        /// </summary>
        private static double disjuntorFind(double current)
        {
            // The table is ascending, and the first entry not below the current is returned. For
            // example, 33 gives 40 and 1000 gives 1000. Anything above 1000, or NaN, gives 0.
            var cores = new double[] { 10,
                16, 20, 25, 32, 40, 50, 63, 70, 80, 100, 125, 150, 200,
                225, 250, 300, 350, 400, 500, 600, 800, 1000 };

            double value = 0;
            foreach (var core in cores)
            {
                if (current <= core)
                {
                    value = core;
                    break;
                }
            }

            return value;
        }

        #endregion

        #region DRUpdateElectricalSystem

        private static void DRUpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            var paramDR_Group = electricalSystem.DR_Group();
            var paramDR_Current = electricalSystem.DR_Current();
            var paramDR_Type = electricalSystem.DR_Type();
            var paramDR_Protection = electricalSystem.DR_Protection();
            var paramDR_Poles = electricalSystem.DR_Poles();
            // A DR_Group of zero or less clears every DR value. With a group and a positive
            // current, any cleared type, protection or poles are filled with defaults, and values
            // that are set are kept.
            if (paramDR_Group.Value <= 0)
            {
                paramDR_Group.ValueClear();
                paramDR_Current.ValueClear();
                paramDR_Type.ValueClear();
                paramDR_Protection.ValueClear();
                paramDR_Poles.ValueClear();
            }
            else if (paramDR_Current.Value > 0)
            {
                if (paramDR_Current.IsValueClear()) paramDR_Current.ValueDefault();
                if (paramDR_Type.IsValueClear()) paramDR_Type.ValueDefault();
                if (paramDR_Protection.IsValueClear()) paramDR_Protection.ValueDefault();
                if (paramDR_Poles.IsValueClear()) paramDR_Poles.ValueDefault();
            }

            var paramDR_DI_Current = electricalSystem.DR_DI_Current();
            var paramDR_DI_Short_Circuit = electricalSystem.DR_DI_Short_Circuit();
            var paramDR_DI_Type = electricalSystem.DR_DI_Type();
            // DR_DI values need both a positive DR_Group and a positive DR_DI_Current. Otherwise
            // all three are cleared; when both hold, only the short circuit and type get defaults.
            if (paramDR_Group.Value <= 0)
            {
                paramDR_DI_Current.ValueClear();
                paramDR_DI_Short_Circuit.ValueClear();
                paramDR_DI_Type.ValueClear();
            }
            else if (paramDR_DI_Current.Value > 0)
            {
                if (paramDR_DI_Short_Circuit.IsValueClear()) paramDR_DI_Short_Circuit.ValueDefault();
                if (paramDR_DI_Type.IsValueClear()) paramDR_DI_Type.ValueDefault();
            }
            else
            {
                paramDR_DI_Current.ValueClear();
                paramDR_DI_Short_Circuit.ValueClear();
                paramDR_DI_Type.ValueClear();
            }

        }

        #endregion

        internal static bool IsDIDR(ElectricalSystem electricalSystem)
        {
            // True only when DR_DI_Current is positive.
            if (electricalSystem.DR_DI_Current().Value <= 0) return false;
            return true;
        }

        #region drFind

        /// <summary>
        /// drFind
        /// </summary>
        private static double drFind(double current)
        {
            // Picks the smallest of the four values that is not below the current, as in 30 giving
            // 40. Currents above 80 give 0.
            var drList = new double[] { 25, 40, 63, 80 };
            double value = 0;
            foreach (var drValue in drList)
            {
                if (current <= drValue)
                {
                    value = drValue;
                    break;
                }
            }

            return value;
        }

        #endregion

        #region DPSUpdateElectricalSystem

        private static void DPSUpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            var paramDI_Current = electricalSystem.DI_Current();
            var paramDPS_Current = electricalSystem.DPS_Current();
            var paramDPS_Type = electricalSystem.DPS_Type();
            var paramDPS_Voltage = electricalSystem.DPS_Voltage();

            // A panel circuit without a positive DI current gets a default DPS current if its own
            // is not positive.
            if (paramDI_Current.Value <= 0 && electricalSystem.IsPanel())
            {
                if (paramDPS_Current.Value <= 0)
                {
                    paramDPS_Current.ValueDefault();
                }
            }

            // Non-panel circuits lose their DPS current here. The check that follows then clears
            // their type and voltage too, so this order must be kept.
            if (!electricalSystem.IsPanel())
            {
                paramDPS_Current.ValueClear();
            }

            if (paramDPS_Current.Value <= 0)
            {
                paramDPS_Current.ValueClear();
                paramDPS_Type.ValueClear();
                paramDPS_Voltage.ValueClear();
            }
            else
            {
                // With a positive DPS current, only missing type and voltage are defaulted, and
                // existing values are kept.
                if (paramDPS_Type.IsValueClear()) paramDPS_Type.ValueDefault();
                if (paramDPS_Voltage.IsValueClear()) paramDPS_Voltage.ValueDefault();
            }
        }

        public static bool IsDPS(ElectricalSystem electricalSystem)
        {
            // A null circuit counts as having no DPS, and otherwise a positive DPS_Current is
            // required.
            if (electricalSystem is null) return false;
            var paramDPS_Current = electricalSystem.DPS_Current();
            if (paramDPS_Current.Value <= 0) return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Get All Diagram Unit Parameters
        /// </summary>
        public static List<IUnitParameter> GetDiagramUnitParameters()
        {
            // The list order is also the order in which AddElectricalSystemParameters creates the
            // parameters.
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

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// The part of the service that balances the phase loads and reads a panel's loads and voltage
    /// </summary>
    public partial class PanelScheduleTemplateService
    {
        /// <summary>
        /// Switches the phases of the circuits in the schedule, the biggest loads first, each to the phases that leave
        /// the panel's phase loads closest together; locked circuits stay where they are
        /// </summary>
        private void RebalanceLoads(PanelScheduleView panelScheduleView, int numberSlots)
        {
            var document = panelScheduleView.Document;
            var electricalSystems = GetElectricalSystem(panelScheduleView, numberSlots)
                .Where(e => e.Value is not null)
                .ToList();

            UpdateWireTypeWhenIsNotValid(document, electricalSystems.Select(e => e.Value));

            var switchPhases = electricalSystems
                .ToDictionary(e => e.Key, e => new ElectricalSwitchPhases(e.Value, IsSlotLocked(panelScheduleView, e.Key)));

            SwitchPhasesToA(panelScheduleView, numberSlots);

            double phaseA = 0, phaseB = 0, phaseC = 0;
            foreach (var item in switchPhases.Values.Where(e => e.IsLocked))
            {
                phaseA += item.PhaseA;
                phaseB += item.PhaseB;
                phaseC += item.PhaseC;
            }

            foreach (var keyValue in switchPhases.Where(e => !e.Value.IsLocked).OrderByDescending(e => e.Value.Load))
            {
                var item = keyValue.Value;
                int best = 0;
                double bestSpread = double.MaxValue;
                int moves = item.PanelNumberHot == 2 ? 2 : 3;
                for (int i = 0; i < moves; i++)
                {
                    var spread = Spread(phaseA + item.PhaseA, phaseB + item.PhaseB, phaseC + item.PhaseC, item.PanelNumberHot);
                    if (spread < bestSpread)
                    {
                        bestSpread = spread;
                        best = i;
                    }
                    item.SwitchPhases();
                }

                for (int i = 0; i < best; i++)
                {
                    item.SwitchPhases();
                    SwitchPhases(panelScheduleView, keyValue.Key);
                }

                phaseA += item.PhaseA;
                phaseB += item.PhaseB;
                phaseC += item.PhaseC;
            }
        }

        private static double Spread(double phaseA, double phaseB, double phaseC, int panelNumberHot)
        {
            var phases = panelNumberHot == 2 ? new[] { phaseA, phaseB } : new[] { phaseA, phaseB, phaseC };
            return phases.Max() - phases.Min();
        }

        /// <summary>
        /// The apparent loads of the panel's circuits on each phase
        /// </summary>
        private bool TryGetPanelApparentLoads(FamilyInstance panel, out double apparentLoadPhaseA, out double apparentLoadPhaseB, out double apparentLoadPhaseC)
        {
            apparentLoadPhaseA = apparentLoadPhaseB = apparentLoadPhaseC = 0;
            if (!(panel?.MEPModel is ElectricalEquipment electricalEquipment))
                return false;

            foreach (var electricalSystem in electricalEquipment.GetAssignedElectricalSystems())
            {
                apparentLoadPhaseA += electricalSystem.ApparentLoadPhaseA;
                apparentLoadPhaseB += electricalSystem.ApparentLoadPhaseB;
                apparentLoadPhaseC += electricalSystem.ApparentLoadPhaseC;
            }
            return true;
        }

        /// <summary>
        /// The voltage and load classification the panel's electrical connector carries
        /// </summary>
        private bool TryGetPanelVoltage(FamilyInstance panel, out double panelVoltage, out int panelLoadClassification)
        {
            panelVoltage = 0;
            panelLoadClassification = 0;
            var conn = panel?.GetConnectorSelect(Domain.DomainElectrical).FirstOrDefault();
            if (conn is null)
                return false;

            panelVoltage = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140002))?.AsDouble() ?? 0;
            panelLoadClassification = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140001))?.AsInteger() ?? 0;
            return true;
        }
    }
}

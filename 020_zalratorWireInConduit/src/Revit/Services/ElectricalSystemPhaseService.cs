/*
 * Works out which of the three phases an electrical circuit occupies and turns them into text
 * labels. PhaseNumber returns zero-based indices (0 = A, 1 = B, 2 = C), and PhaseLabel maps those
 * indices onto the phase names set in the document's electrical settings.
 */
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ElectricalSystemPhaseService
    {
        /// <summary>
        /// Returns a fixed string and does not read the document settings that PhaseLabel uses.
        /// </summary>
        public string RevitPhaseLabel()
        {
            return "ABC";
        }
        public IList<int> PhaseNumber(ElectricalSystem electricalSystem)
        {
            List<int> phases = new List<int>();

            double currentAPhase1 = electricalSystem.ApparentCurrentPhaseA;
            double currentBPhase2 = electricalSystem.ApparentCurrentPhaseB;
            double currentCPhase3 = electricalSystem.ApparentCurrentPhaseC;

            // A phase counts as used only when its apparent current is not exactly zero.
            if (!currentAPhase1.Equals(0))
            {
                phases.Add(0);
            }

            if (!currentBPhase2.Equals(0))
            {
                phases.Add(1);
            }

            if (!currentCPhase3.Equals(0))
            {
                phases.Add(2);
            }

            int numPhases = electricalSystem.HotConductorsNumber;

            // When the loaded phases don't match the hot conductor count, the first N phases are
            // assumed instead. Example: a two-pole circuit loaded on B and C gives [1, 2] and is
            // kept. An unloaded single-pole circuit gives [] against one conductor and falls back
            // to [0].
            if (phases.Count != numPhases)
            {
                phases.Clear();
                if (electricalSystem.HotConductorsNumber > 0)
                {
                    phases.Add(0);
                }
                if (electricalSystem.HotConductorsNumber > 1)
                {
                    phases.Add(1);
                }
                if (electricalSystem.HotConductorsNumber > 2)
                {
                    phases.Add(2);
                }
            }

            return phases;
        }

        public string PhaseLabel(ElectricalSystem electricalSystem)
        {
            ElectricalSetting electricalSetting = electricalSystem.Document.Settings.ElectricalSetting;
            var labelPhaseA = electricalSetting.CircuitNamePhaseA;
            var labelPhaseB = electricalSetting.CircuitNamePhaseB;
            var labelPhaseC = electricalSetting.CircuitNamePhaseC;

            List<string> labels = new List<string>()
            {
                labelPhaseA,
                labelPhaseB,
                labelPhaseC
            };

            string allLabels = "";
            // Names are joined in phase order with no separator, so indices [1, 2] give phase B's
            // name followed by phase C's.
            foreach (var i in PhaseNumber(electricalSystem))
            {
                allLabels += labels[i];
            }

            return allLabels;
        }

        /// <summary>
        /// Unlike PhaseLabel, joins all three setting names regardless of the circuit's load.
        /// </summary>
        public string AllPhaseLabel(ElectricalSystem electricalSystem)
        {
            ElectricalSetting electricalSetting = electricalSystem.Document.Settings.ElectricalSetting;
            var labelPhaseA = electricalSetting.CircuitNamePhaseA;
            var labelPhaseB = electricalSetting.CircuitNamePhaseB;
            var labelPhaseC = electricalSetting.CircuitNamePhaseC;

            List<string> labels = new List<string>();
            labels.Add(labelPhaseA);
            labels.Add(labelPhaseB);
            labels.Add(labelPhaseC);

            string allLabels = "";
            foreach (var item in labels)
            {
                allLabels += item;
            }

            return allLabels;
        }
    }
}

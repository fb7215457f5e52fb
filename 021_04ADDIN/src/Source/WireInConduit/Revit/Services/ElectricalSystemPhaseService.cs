/*
 * Derives phase indices and phase labels for an electrical system. PhaseNumber chooses the
 * indices, and the label methods map indices 0 to 2 onto the phase names set in the document's
 * electrical settings.
 */
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ElectricalSystemPhaseService
    {
        /// <summary>
        /// Label para os parameters do Revit [ABC]
        /// </summary>
        public string RevitPhaseLabel()
        {
            return "ABC";
        }

        /// <summary>
        /// Index da Phase do Revit [A=0;B=1;C=2]
        /// </summary>
        public IList<int> PhaseNumber(ElectricalSystem electricalSystem)
        {
            var list = new List<int>();
            var a = electricalSystem.ApparentCurrentPhaseA;
            var b = electricalSystem.ApparentCurrentPhaseB;
            var c = electricalSystem.ApparentCurrentPhaseC;

            // A phase counts as used only when its apparent current is not exactly zero.
            if (!a.Equals(0)) { list.Add(0); }
            if (!b.Equals(0)) { list.Add(1); }
            if (!c.Equals(0)) { list.Add(2); }

            int poles = electricalSystem.PolesNumber;
            // If the loaded phases don't match the pole count, the list falls back to the first
            // phases in order. A two-pole circuit with current only on A gives [0,1]. Zero poles
            // give an empty list, and more than three poles give all three.
            if (list.Count != poles)
            {
                list.Clear();
                if (poles > 0) { list.Add(0); }
                if (poles > 1) { list.Add(1); }
                if (poles > 2) { list.Add(2); }
            }

            return list;
        }
        /// <summary>
        /// Label filtrada da fase [ABC]
        /// </summary>
        public string PhaseLabel(ElectricalSystem electricalSystem)
        {
            var electricalSetting = electricalSystem.Document.Settings.ElectricalSetting;
            var nameA = electricalSetting.CircuitNamePhaseA;
            var nameB = electricalSetting.CircuitNamePhaseB;
            var nameC = electricalSetting.CircuitNamePhaseC;

            var names = new List<string>() { nameA, nameB, nameC };
            var label = "";
            foreach (var item in PhaseNumber(electricalSystem))
            {
                // Example: indices [0,2] with names A, B, C give "AC"; an empty index list gives
                // "".
                label += names[item];
            }
            return label;
        }
        /// <summary>
        /// Label de todas as fases existentes [ABC]
        /// </summary>
        public string AllPhaseLabel(ElectricalSystem electricalSystem)
        {
            var electricalSetting = electricalSystem.Document.Settings.ElectricalSetting;
            var nameA = electricalSetting.CircuitNamePhaseA;
            var nameB = electricalSetting.CircuitNamePhaseB;
            var nameC = electricalSetting.CircuitNamePhaseC;

            var names = new List<string>() { nameA, nameB, nameC };
            var label = "";
            foreach (var item in names)
            {
                // Joins all three names with no separator, in the order A, B, C.
                label += item;
            }

            return label;
        }
    }
}

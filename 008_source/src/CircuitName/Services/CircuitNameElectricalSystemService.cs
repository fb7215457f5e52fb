/*
 * Writes values into the shared "Circuit Name" parameter of electrical circuits, working one panel
 * at a time. For each panel it first writes the panel's own name onto the circuit that feeds it.
 * It then computes a name for every circuit the panel feeds and writes those names. Circuits that
 * feed another panel take that panel's name. Other eligible circuits are grouped by panel prefix
 * plus load abbreviations and numbered within their group, and any remaining circuit falls back to
 * its start slot.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.CircuitName.Services;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Services
{
    public class CircuitNameElectricalSystemService
    {
        private readonly ElectricalSystemService electricalSystemService;
        private readonly CircuitNameSharedParameterService circuitNameSharedParameterService;

        public CircuitNameElectricalSystemService()
        {
            this.electricalSystemService = new Services.ElectricalSystemService();
            this.circuitNameSharedParameterService = new Services.CircuitNameSharedParameterService();
        }

        /// <summary>
        /// Writes nothing when the circuit does not carry the shared parameter, because the lookup
        /// then yields null.
        /// </summary>
        public void SetCircuitName(ElectricalSystem electricalSystem, string circuitName)
        {
            var parameter = circuitNameSharedParameterService.GetCircuitNameParameter(electricalSystem);
            parameter?.Set(circuitName);
        }

        /// <summary>
        /// Returns false and changes nothing when no supplying circuit is found for the equipment.
        /// </summary>
        private bool SetCircuitName(FamilyInstance baseEquipament)
        {
            var document = baseEquipament.Document;
            var electricalSystem = electricalSystemService.SelectPanel(document, baseEquipament);
            if (electricalSystem != null)
            {
                SetCircuitName(electricalSystem, electricalSystemService.SelectPanelName(electricalSystem));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Circuits without base equipment are dropped, and each distinct panel is renamed once,
        /// even when several of its circuits were passed in.
        /// </summary>
        public void UpdateCircuitName(IEnumerable<ElectricalSystem> electricalSystems)
        {
            var panels = electricalSystems.Where(e => e.BaseEquipment != null)
                .GroupBy(e => e.BaseEquipment)
                .ToDictionary(e => e.Key, e => e.ToList());
            foreach (var panel in panels)
            {
                UpdateCircuitName(panel.Key);
            }
        }

        public void UpdateCircuitName(FamilyInstance baseEquipament)
        {
            var document = baseEquipament.Document;
            var electricalSystems = electricalSystemService.Select(document, baseEquipament);

            SetCircuitName(baseEquipament);

            var electricalNames = GetCircuitNames(electricalSystems);

            foreach (var electricalName in electricalNames)
            {
                SetCircuitName(electricalName.Key, electricalName.Value);
            }
        }

        /// <summary>
        /// Example: three filtered circuits A, B and C, with prefix "P1" and abbreviation "L", form
        /// the group "P1L". The counter reaches 2 at B, so B becomes "P1L2". Numbering follows the
        /// order the selection returns, so a different order gives different names.
        /// </summary>
        private Dictionary<ElectricalSystem, string> GetCircuitNames(ICollection<ElectricalSystem> electricalSystems)
        {
            // Add a unique number for each group
            var electricalSystemGroups = electricalSystems
                .Where(electricalSystemService.IsNotPanel)
                .Where(electricalSystemService.IsConnectionBreakerOrNotApplicable)
                .GroupBy(e => $"{electricalSystemService.GetPanelPrefix(e)}{electricalSystemService.GetLoadAbbreviations(e)}")
                .ToDictionary(e => e.Key, e => e.ToList());

            // Keyed on the circuit itself, so the same circuit appearing twice in the input
            // throws.
            return electricalSystems.ToDictionary(e => e, e =>
            {
                if (electricalSystemService.IsPanel(e))
                {
                    return electricalSystemService.SelectPanelName(e);
                }

                // This start-slot text is the name kept by circuits that the filters above left
                // out of every group.
                var circuitName = e.StartSlot.ToString();
                foreach (var pair in electricalSystemGroups)
                {
                    var name = pair.Key;
                    var values = pair.Value;
                    var unique = 0;
                    foreach (var electricalSystem in values)
                    {
                        unique++;
                        if (e.Id.Equals(electricalSystem.Id))
                        {
                            circuitName = $"{name}{unique}";
                        }
                    }
                }
                return circuitName;
            });
        }
    }
}

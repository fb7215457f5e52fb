using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.CircuitName.Extensions;
using zalrator.CircuitName.Storages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Services
{
    public class ElectricalSystemService
    {
        public IEnumerable<ElectricalSystem> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>();
        }

        /// <summary>
        /// Circuits fed by the <paramref name="panel"/>, by start slot.
        /// </summary>
        public ICollection<ElectricalSystem> Select(Document document, FamilyInstance panel)
        {
            return Select(document)
                .Where(e => e.BaseEquipment?.Id == panel.Id)
                .OrderBy(e => e.StartSlot)
                .ToList();
        }

        /// <summary>
        /// Circuit that supplies the <paramref name="panel"/>.
        /// </summary>
        public ElectricalSystem SelectPanel(Document document, FamilyInstance panel)
        {
            return Select(document)
                .Where(e => e.BaseEquipment?.Id != panel.Id)
                .FirstOrDefault(e => e.Elements.Cast<Element>().Any(m => m.Id == panel.Id));
        }

        /// <summary>
        /// Panel name of the equipment the circuit feeds.
        /// </summary>
        public string SelectPanelName(ElectricalSystem electricalSystem)
        {
            var panel = GetPanels(electricalSystem).FirstOrDefault();
            if (panel is null) return "";
            var name = panel.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME)?.AsString();
            return string.IsNullOrEmpty(name) ? panel.Name : name;
        }

        public bool IsPanel(ElectricalSystem electricalSystem)
        {
            return GetPanels(electricalSystem).Any();
        }

        public bool IsNotPanel(ElectricalSystem electricalSystem)
        {
            return !IsPanel(electricalSystem);
        }

        public bool IsConnectionBreakerOrNotApplicable(ElectricalSystem electricalSystem)
        {
            return electricalSystem.CircuitConnectionType == CircuitConnectionType.Breaker
                || electricalSystem.CircuitConnectionType == CircuitConnectionType.NotApplicable;
        }

        /// <summary>
        /// Circuit prefix of the base equipment, followed by its separator.
        /// </summary>
        public string GetPanelPrefix(ElectricalSystem electricalSystem)
        {
            var panel = electricalSystem.BaseEquipment;
            var prefix = panel?.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX)?.AsString() ?? "";
            if (prefix == "") return "";
            return prefix + (panel.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR)?.AsString() ?? "");
        }

        /// <summary>
        /// Abbreviations of the circuit's load classifications; else of its circuit type, system type or the category of its elements.
        /// </summary>
        public string GetLoadAbbreviations(ElectricalSystem electricalSystem)
        {
            var document = electricalSystem.Document;
            var names = (electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_LOAD_CLASSIFICATION)?.AsString() ?? "")
                .Split(';').Select(e => e.Trim()).ToList();
            var abbreviations = new ElectricalLoadClassificationService().Select(document)
                .Where(e => names.Contains(e.Name))
                .Select(e => e.Abbreviation)
                .Where(e => !string.IsNullOrWhiteSpace(e) && e != ".")
                .Distinct();
            var value = string.Concat(abbreviations);
            if (value != "") return value;

            var categoryStorageFactory = new CategoryStorageFactory();
            if (electricalSystem.CircuitType != CircuitType.Circuit)
                value = categoryStorageFactory.Get(document, electricalSystem.CircuitType);
            if (string.IsNullOrEmpty(value))
                value = categoryStorageFactory.Get(document, electricalSystem.SystemType);
            if (string.IsNullOrEmpty(value))
                value = electricalSystem.Elements.Cast<Element>()
                    .Where(e => e.Category is not null)
                    .Select(e => categoryStorageFactory.Get(document, e.Category.Id.GetBuiltInCategory()))
                    .FirstOrDefault(e => !string.IsNullOrEmpty(e));
            return value ?? "";
        }

        public string GetSystemName(ElectricalSystem electricalSystem)
        {
            var name = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE)?.AsValueString();
            return string.IsNullOrEmpty(name) ? electricalSystem.SystemType.ToString().ToSentence() : name;
        }

        private IEnumerable<FamilyInstance> GetPanels(ElectricalSystem electricalSystem)
        {
            return electricalSystem.Elements.OfType<FamilyInstance>()
                .Where(e => e.Category?.BuiltInCategory == BuiltInCategory.OST_ElectricalEquipment);
        }
    }
}

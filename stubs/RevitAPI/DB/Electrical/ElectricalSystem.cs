// Part of the stand-in for Autodesk Revit: electrical circuits. The circuit's values live in its built-in parameters
// (as in Revit), so a model may give them by name, e.g. "parameters": {"RBS_ELEC_CIRCUIT_RATING_PARAM": 20.0}.
// JSON: {"class":"ElectricalSystem","category":"OST_ElectricalCircuit","wireType":id,"baseEquipment":id,"elements":[ids],
//        "systemType":"PowerCircuit"}. The wire size string is worked out from the wire type and the rating when the
// model gives none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType { UndefinedSystemType, Data, PowerCircuit, Telephone, Security, FireAlarm, NurseCall, Controls, Communication, PowerBalanced, PowerUnBalanced }

    public enum CircuitType { Circuit, Spare, Space }

    public partial class ElectricalSystem : MEPSystem
    {
        public ElectricalSystemType SystemType { get; internal set; } = ElectricalSystemType.PowerCircuit;
        public CircuitType CircuitType { get; internal set; } = CircuitType.Circuit;

        public WireType WireType
        {
            get => Document?.GetElement(P(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM)?.AsElementId()) as WireType;
            set => (P(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM) ?? AddParameter(nameof(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM), StorageType.ElementId)).Set(value?.Id ?? ElementId.InvalidElementId);
        }

        public double Rating { get => Double(BuiltInParameter.RBS_ELEC_CIRCUIT_RATING_PARAM); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_RATING_PARAM, value); }
        public string LoadName { get => Text(BuiltInParameter.RBS_ELEC_CIRCUIT_NAME); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_NAME, value); }
        public string CircuitNumber => Text(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER) ?? "";
        public string PanelName => BaseEquipment?.Name ?? Text(BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM) ?? "";
        public int PolesNumber => Integer(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES, 1);
        public double Voltage => Double(BuiltInParameter.RBS_ELEC_VOLTAGE);
        public double ApparentLoad => Double(BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
        public double ApparentCurrent => Double(BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PARAM);
        public double ApparentCurrentPhaseA => Double(BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEA_PARAM);
        public double ApparentCurrentPhaseB => Double(BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEB_PARAM);
        public double ApparentCurrentPhaseC => Double(BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEC_PARAM);
        public double Length => Double(BuiltInParameter.RBS_ELEC_CIRCUIT_LENGTH_PARAM);
        public int StartSlot => Integer(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT, 0);
        public string PhaseLabel => Text(BuiltInParameter.RBS_ELEC_PHASE_LABEL) ?? "";

        public int RunsNumber { get => Integer(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_RUNS_PARAM, 1); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_RUNS_PARAM, value); }
        public int HotConductorsNumber { get => Integer(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_HOTS_PARAM, PolesNumber); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_HOTS_PARAM, value); }
        public int NeutralConductorsNumber { get => Integer(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM, PolesNumber == 1 ? 1 : 0); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM, value); }
        public int GroundConductorsNumber { get => Integer(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_GROUNDS_PARAM, 1); set => Set(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_GROUNDS_PARAM, value); }

        /// <summary>"hots-#size, neutrals-#size, grounds-#size" (with "N runs of " before it when there are runs), as Revit shows it.</summary>
        public string WireSizeString
        {
            get
            {
                var given = Text(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM);
                if (!string.IsNullOrEmpty(given) || WireType == null) return given ?? "";
                var hot = HotSize();
                if (hot == null) return "";
                var ground = WireType.WireMaterial?.groundConductorSizes.OrderBy(g => g.Ampacity).FirstOrDefault(g => g.Ampacity >= Rating)?.ConductorSize ?? hot.Size;
                var parts = new List<string> { $"{HotConductorsNumber}-#{hot.Size}" };
                if (NeutralConductorsNumber > 0) parts.Add($"{NeutralConductorsNumber}-#{hot.Size}");
                if (GroundConductorsNumber > 0) parts.Add($"{GroundConductorsNumber}-#{ground}");
                var text = string.Join(", ", parts);
                return RunsNumber > 1 ? $"{RunsNumber} runs of {text}" : text;
            }
        }

        /// <summary>The smallest size of the wire type's rating that carries the circuit's rating per run, at most the maximum size.</summary>
        WireSize HotSize()
        {
            var sizes = WireType.TemperatureRating?.wireSizes.OrderBy(s => s.Ampacity).ToList();
            if (sizes == null || sizes.Count == 0) return null;
            var max = WireType.MaxSize;
            var perRun = Rating / Math.Max(1, RunsNumber);
            var size = sizes.FirstOrDefault(s => s.Ampacity >= perRun) ?? max;
            return max != null && size.Ampacity > max.Ampacity ? max : size;
        }

        public void SelectPanel(FamilyInstance panel)
        {
            Document.EnsureModifiable();
            var old = baseEquipmentId;
            baseEquipmentId = panel.Id;
            Document.Record(() => baseEquipmentId = old);
            TakeSlot();
            Document.Modified(this);
        }

        public void DisconnectPanel()
        {
            Document.EnsureModifiable();
            var old = baseEquipmentId;
            baseEquipmentId = ElementId.InvalidElementId;
            Document.Record(() => baseEquipmentId = old);
            FreeSlot();
            Document.Modified(this);
        }

        public static ElectricalSystem Create(Document document, IList<ElementId> electricalComponents, ElectricalSystemType electricalSystemType)
        {
            document.EnsureModifiable();
            var system = document.CreateElement(new ElectricalSystem { SystemType = electricalSystemType, Category = Category.Of(BuiltInCategory.OST_ElectricalCircuit) });
            system.memberIds.AddRange(electricalComponents);
            system.Name = $"<{system.Id}>";
            return system;
        }

        Parameter P(BuiltInParameter builtIn) => get_Parameter(builtIn);
        string Text(BuiltInParameter builtIn) => P(builtIn)?.AsString() ?? P(builtIn)?.AsValueString();
        double Double(BuiltInParameter builtIn, double fallback = 0) { var p = P(builtIn); return p == null || !p.HasValue ? fallback : p.StorageType == StorageType.String ? double.TryParse(p.AsString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : fallback : p.AsDouble(); }
        int Integer(BuiltInParameter builtIn, int fallback) { var p = P(builtIn); return p == null || !p.HasValue ? fallback : p.StorageType == StorageType.Double ? (int)p.AsDouble() : p.AsInteger(); }

        void Set(BuiltInParameter builtIn, object value)
        {
            var p = P(builtIn) ?? AddParameter(builtIn.ToString(), value is string ? StorageType.String : value is int ? StorageType.Integer : StorageType.Double);
            if (value is string s) p.Set(s); else if (value is int i) p.Set(i); else p.Set(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        internal override void ReadJson(JObject json)
        {
            base.ReadJson(json);
            if (json["wireType"] != null) (P(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM) ?? AddParameter(nameof(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM), StorageType.ElementId)).SetRaw(new ElementId((long)json["wireType"]));
            if (json["systemType"] != null) SystemType = (ElectricalSystemType)Enum.Parse(typeof(ElectricalSystemType), (string)json["systemType"]);
            if (json["circuitType"] != null) CircuitType = (CircuitType)Enum.Parse(typeof(CircuitType), (string)json["circuitType"]);
        }

        internal override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            json["systemType"] = SystemType.ToString();
            json["circuitType"] = CircuitType.ToString();
        }
    }
}

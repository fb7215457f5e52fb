// Part of the stand-in for Autodesk Revit: panel schedules. A template keeps the schedule's type, configuration and
// number of slots; a view of a panel shows the panel's circuits in its body: the first circuit row is 2, column 1 is
// the left (or only) column and column 2 the right one of a two-column schedule. In one column, row r shows slot r - 1;
// in two columns, row r shows slots 2(r - 2) + 1 (left) and 2(r - 2) + 2 (right), and a circuit of n poles takes n
// slots on its side. Moving a slot moves the circuit to a free place or swaps it with a circuit of the same size;
// switching phases turns each phase of the circuit's phase label to the next (A to B, B to C, C to A).
// The panel's family gives the configuration and part type: "parameters": {"RBS_ELEC_PANEL_CONFIGURATION_PARAM": 0,
// "FAMILY_CONTENT_PART_TYPE": 17} (SwitchBoard).
// JSON: {"class":"PanelScheduleView","name":"QGBT","panel":id,"configuration":"OneColumn","slots":42} (a view of the panel).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SectionType { None = -1, Header = 0, Body = 1, Summary = 2, Footer = 3 }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum PanelScheduleType { Unknown = -1, Branch = 0, Switchboard = 1, Data = 2 }
    public enum PanelConfiguration { OneColumn = 0 }
    public enum PanelSchedulePhaseLoadType { NoPhaseLoads = 0, ShowPhaseLoads = 1 }

    public partial class PanelScheduleData
    {
        internal readonly HashSet<SectionType> hidden = new HashSet<SectionType>();

        public PanelConfiguration PanelConfiguration { get; internal set; }
        public PanelSchedulePhaseLoadType PhaseLoadType { get; internal set; }
        public int NumberOfSlots { get; internal set; } = 42;

        public void UpdateCircuitTableForTemplate(PanelSchedulePhaseLoadType phaseLoadType, int numberOfSlots, bool isCustomizing)
        {
            PhaseLoadType = phaseLoadType;
            NumberOfSlots = numberOfSlots;
        }

        public void UpdateIsSectionHidden(SectionType sectionType, bool hide) { if (hide) hidden.Add(sectionType); else hidden.Remove(sectionType); }

        internal PanelScheduleData Copy()
        {
            var copy = new PanelScheduleData { PanelConfiguration = PanelConfiguration, PhaseLoadType = PhaseLoadType, NumberOfSlots = NumberOfSlots };
            copy.hidden.UnionWith(hidden);
            return copy;
        }

        internal int Columns => PanelConfiguration == PanelConfiguration.OneColumn ? 1 : 2;
        internal int Rows => PanelConfiguration == PanelConfiguration.OneColumn ? NumberOfSlots : (NumberOfSlots + 1) / 2;
    }

    public partial class PanelScheduleTemplate : Element
    {
        PanelScheduleData data = new PanelScheduleData();
        readonly Dictionary<SectionType, TableSectionData> sections = new Dictionary<SectionType, TableSectionData>();

        public PanelScheduleType PanelScheduleType { get; internal set; }
        public bool IsDefault { get; internal set; }
        public bool IsSwitchboardSchedule => PanelScheduleType == PanelScheduleType.Switchboard;

        public static bool IsValidPanelConfiguration(PanelScheduleType panelScheduleType, PanelConfiguration panelConfiguration) =>
            panelScheduleType != PanelScheduleType.Switchboard || panelConfiguration == PanelConfiguration.OneColumn;

        public static PanelScheduleTemplate Create(Document document, PanelScheduleType panelScheduleType, PanelConfiguration panelConfiguration, string name)
        {
            if (!IsValidPanelConfiguration(panelScheduleType, panelConfiguration)) throw new Exceptions.ArgumentException("The configuration is not valid for the schedule type.");
            var template = document.CreateElement(new PanelScheduleTemplate { Name = name, PanelScheduleType = panelScheduleType });
            template.data.PanelConfiguration = panelConfiguration;
            return template;
        }

        public PanelScheduleData GetTableData() => data;
        public void SetTableData(PanelScheduleData panelScheduleData) { Document.EnsureModifiable(); data = panelScheduleData; }

        public TableSectionData GetSectionData(SectionType sectionType)
        {
            if (!sections.TryGetValue(sectionType, out var section))
                sections[sectionType] = section = new TableSectionData(sectionType == SectionType.Body ? 2 : 0, sectionType == SectionType.Body ? 1 : 0);
            if (sectionType == SectionType.Body) section.Resize(data.Rows, data.Columns);
            return section;
        }
    }

    public partial class PanelScheduleView : View
    {
        ElementId panelId = ElementId.InvalidElementId, templateId = ElementId.InvalidElementId;
        PanelScheduleData data = new PanelScheduleData();
        readonly TableSectionData body = new TableSectionData(2, 1);

        public static PanelScheduleView CreateInstanceView(Document document, ElementId templateId, ElementId panelId)
        {
            if (!(document.GetElement(panelId) is FamilyInstance panel) || !(panel.MEPModel is ElectricalEquipment)) throw new Exceptions.ArgumentException("The id is no panel.");
            var view = document.CreateElement(new PanelScheduleView { Name = panel.Name, ViewType = ViewType.PanelSchedule, panelId = panelId });
            view.GenerateInstanceFromTemplate(templateId);
            return view;
        }

        internal override void ReadJson(Newtonsoft.Json.Linq.JObject json)
        {
            base.ReadJson(json);
            ViewType = ViewType.PanelSchedule;
            if (json["panel"] != null) panelId = new ElementId((long)json["panel"]);
            if (json["template"] != null) templateId = new ElementId((long)json["template"]);
            if (json["configuration"] != null) data.PanelConfiguration = (PanelConfiguration)System.Enum.Parse(typeof(PanelConfiguration), (string)json["configuration"]);
            data.NumberOfSlots = (int?)json["slots"] ?? data.NumberOfSlots;
        }

        internal override void WriteJson(Newtonsoft.Json.Linq.JObject json)
        {
            base.WriteJson(json);
            json["panel"] = panelId.Value;
            json["template"] = templateId.Value;
            json["configuration"] = data.PanelConfiguration.ToString();
            json["slots"] = data.NumberOfSlots;
        }

        public ElementId GetPanel() => panelId;
        public ElementId GetTemplate() => templateId;

        public void GenerateInstanceFromTemplate(ElementId templateId)
        {
            var template = Document.GetElement(templateId) as PanelScheduleTemplate ?? throw new Exceptions.ArgumentException("The id is no panel schedule template.");
            this.templateId = templateId;
            data = template.GetTableData().Copy();
        }

        public PanelScheduleData GetTableData() => data;

        public TableSectionData GetSectionData(SectionType sectionType) => sectionType == SectionType.Body ? body.Resize(data.Rows, data.Columns) : new TableSectionData(0, 0);

        FamilyInstance Panel => Document.GetElement(panelId) as FamilyInstance;
        int Step => data.PanelConfiguration == PanelConfiguration.OneColumn ? 1 : 2;

        /// <summary>The slot a body cell shows, or 0.</summary>
        int SlotAt(int row, int col)
        {
            if (row < 2 || row >= 2 + data.Rows || col < 1 || col > data.Columns) return 0;
            var slot = data.PanelConfiguration == PanelConfiguration.OneColumn ? row - 1 : 2 * (row - 2) + col;
            return slot <= data.NumberOfSlots ? slot : 0;
        }

        IEnumerable<int> Slots(ElectricalSystem circuit, int start) => Enumerable.Range(0, System.Math.Max(1, circuit.PolesNumber)).Select(k => start + k * Step);

        IEnumerable<ElectricalSystem> Circuits() => Panel?.MEPModel.GetAssignedElectricalSystems() ?? Enumerable.Empty<ElectricalSystem>();

        ElectricalSystem CircuitAtSlot(int slot) => slot == 0 ? null : Circuits().FirstOrDefault(c => c.StartSlot > 0 && Slots(c, c.StartSlot).Contains(slot));

        public ElectricalSystem GetCircuitByCell(int row, int col) => CircuitAtSlot(SlotAt(row, col));
        public ElementId GetCircuitIdByCell(int row, int col) => GetCircuitByCell(row, col)?.Id ?? ElementId.InvalidElementId;

        /// <summary>The stand-in groups no slots.</summary>
        public int IsSlotGrouped(int row, int col) => 0;
        /// <summary>The stand-in locks no slots.</summary>
        public bool IsSlotLocked(int row, int col) => false;
        public bool IsSpare(int row, int col) => GetCircuitByCell(row, col)?.CircuitType == CircuitType.Spare;

        public bool CanMoveSlotTo(int rowFrom, int colFrom, int rowTo, int colTo) => Move(rowFrom, colFrom, rowTo, colTo, false);

        public void MoveSlotTo(int rowFrom, int colFrom, int rowTo, int colTo)
        {
            if (!Move(rowFrom, colFrom, rowTo, colTo, true)) throw new Exceptions.InvalidOperationException("The slot cannot be moved there.");
        }

        bool Move(int rowFrom, int colFrom, int rowTo, int colTo, bool apply)
        {
            var circuit = GetCircuitByCell(rowFrom, colFrom);
            var to = SlotAt(rowTo, colTo);
            if (circuit == null || to == 0) return false;
            var target = Slots(circuit, to).ToList();
            if (target.Any(s => s > data.NumberOfSlots)) return false;
            var others = target.Select(CircuitAtSlot).Where(c => c != null && c != circuit).Distinct().ToList();
            if (others.Count > 1) return false;
            var other = others.FirstOrDefault();
            var from = circuit.StartSlot;
            if (other != null && (other.StartSlot != to || !Slots(other, from).SequenceEqual(Slots(circuit, from)))) return false;
            if (!apply) return true;
            Document.EnsureModifiable();
            circuit.SetSlot(to);
            other?.SetSlot(from);
            return true;
        }

        public void SwitchPhases(int row, int col)
        {
            var circuit = GetCircuitByCell(row, col) ?? throw new Exceptions.ArgumentException("No circuit is in the cell.");
            var setting = Document.Settings.ElectricalSetting;
            var names = new[] { setting.CircuitNamePhaseA, setting.CircuitNamePhaseB, setting.CircuitNamePhaseC };
            var label = string.Concat(circuit.PhaseLabel.Select(ch => { var i = System.Array.IndexOf(names, ch.ToString()); return i < 0 ? ch.ToString() : names[(i + 1) % 3]; }));
            circuit.SetPhaseLabel(label);
        }

        public void AddSpare(int row, int col)
        {
            var slot = SlotAt(row, col);
            if (slot == 0 || CircuitAtSlot(slot) != null) throw new Exceptions.InvalidOperationException("The slot is not free.");
            var spare = ElectricalSystem.Create(Document, new List<ElementId>(), ElectricalSystemType.PowerCircuit);
            spare.CircuitType = CircuitType.Spare;
            spare.SelectPanel(Panel);
            spare.SetSlot(slot);
        }

        public void RemoveSpare(int row, int col)
        {
            var circuit = GetCircuitByCell(row, col);
            if (circuit?.CircuitType != CircuitType.Spare) throw new Exceptions.InvalidOperationException("The slot holds no spare.");
            Document.Delete(circuit.Id);
        }
    }

    public partial class ElectricalSystem
    {
        internal void SetSlot(int slot)
        {
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT, slot);
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER, slot.ToString());
            Document.Modified(this);
        }

        internal void SetPhaseLabel(string label) { Set(BuiltInParameter.RBS_ELEC_PHASE_LABEL, label); Document.Modified(this); }

        /// <summary>The circuit's apparent load shared equally among the phases its phase label names.</summary>
        public double ApparentLoadPhaseA => PhaseLoad(Document.Settings.ElectricalSetting.CircuitNamePhaseA);
        public double ApparentLoadPhaseB => PhaseLoad(Document.Settings.ElectricalSetting.CircuitNamePhaseB);
        public double ApparentLoadPhaseC => PhaseLoad(Document.Settings.ElectricalSetting.CircuitNamePhaseC);

        double PhaseLoad(string phase)
        {
            var setting = Document.Settings.ElectricalSetting;
            var phases = new[] { setting.CircuitNamePhaseA, setting.CircuitNamePhaseB, setting.CircuitNamePhaseC }.Count(p => PhaseLabel.Contains(p));
            return phases == 0 || !PhaseLabel.Contains(phase) ? 0 : ApparentLoad / phases;
        }
    }
}

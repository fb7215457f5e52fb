// Part of the stand-in for Autodesk Revit: view schedules, their definition (fields in order, schedulable fields of
// the category's parameters) and the fields' display settings.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldDisplayType { Standard = 0, Totals = 1, MinMax = 2, Max = 3, Min = 4 }
    public enum ScheduleHeadingOrientation { Horizontal = 0 }
    public enum ScheduleHorizontalAlignment { Left = 0, Center = 1, Right = 2 }

    public partial class ScheduleFieldId
    {
        internal ScheduleFieldId(int value) { IntegerValue = value; }
        public int IntegerValue { get; }
        public override bool Equals(object obj) => obj is ScheduleFieldId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ScheduleFieldId a, ScheduleFieldId b) => a?.IntegerValue == b?.IntegerValue;
        public static bool operator !=(ScheduleFieldId a, ScheduleFieldId b) => !(a == b);
    }

    public partial class SchedulableField
    {
        public SchedulableField(ElementId parameterId) { ParameterId = parameterId; }
        public ElementId ParameterId { get; }
    }

    public partial class ScheduleField
    {
        TableCellStyle style = new TableCellStyle();

        public ScheduleDefinition Definition { get; internal set; }
        public ViewSchedule Schedule => Definition.Schedule;
        public ScheduleFieldId FieldId { get; internal set; }
        public int FieldIndex => Definition.order.IndexOf(this);
        public ElementId ParameterId { get; internal set; }
        public bool IsHidden { get; set; }
        public string ColumnHeading { get; set; } = "";
        public ScheduleFieldDisplayType DisplayType { get; set; }
        public ScheduleHeadingOrientation HeadingOrientation { get; set; }
        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }
        public double SheetColumnWidth { get; set; } = 0.1;
        public double GridColumnWidth { get; set; } = 0.1;
        public bool CanDisplayMinMax() => Definition.Schedule.Document.GetElement(ParameterId) is ParameterElement p && ParameterElement.StorageOf(p.GetDefinition().GetDataType()) == StorageType.Double;
        public bool CanTotal() => CanDisplayMinMax();
        public TableCellStyle GetStyle() => style;
        public void SetStyle(TableCellStyle style) => this.style = style;
    }

    public partial class ScheduleDefinition
    {
        internal readonly List<ScheduleField> order = new List<ScheduleField>();
        int nextId;

        internal ScheduleDefinition(ViewSchedule schedule) { Schedule = schedule; }
        internal ViewSchedule Schedule { get; }

        public IList<ScheduleFieldId> GetFieldOrder() => order.Select(f => f.FieldId).ToList();
        public ScheduleField GetField(ScheduleFieldId fieldId) => order.First(f => f.FieldId == fieldId);

        /// <summary>The parameters bound to the schedule's category.</summary>
        public IList<SchedulableField> GetSchedulableFields() =>
            Schedule.Document.ParameterBindings.items
                .Where(i => i.Key.IsValidObject && i.Value.Categories.OfType<Category>().Any(c => c.Id == Schedule.CategoryId))
                .Select(i => new SchedulableField(i.Key.Id)).ToList();

        public ScheduleField InsertField(SchedulableField schedulableField, int index)
        {
            Schedule.Document.EnsureModifiable();
            var field = new ScheduleField { Definition = this, FieldId = new ScheduleFieldId(nextId++), ParameterId = schedulableField.ParameterId };
            order.Insert(index, field);
            Schedule.Document.Record(() => order.Remove(field));
            Schedule.Document.Modified(Schedule);
            return field;
        }

        public ScheduleField AddField(SchedulableField schedulableField) => InsertField(schedulableField, order.Count);

        public void RemoveField(ScheduleFieldId fieldId)
        {
            Schedule.Document.EnsureModifiable();
            var field = GetField(fieldId);
            var index = order.IndexOf(field);
            order.Remove(field);
            Schedule.Document.Record(() => order.Insert(index, field));
            Schedule.Document.Modified(Schedule);
        }
    }

    public partial class TableData
    {
        readonly Dictionary<SectionType, TableSectionData> sections = new Dictionary<SectionType, TableSectionData>();

        public TableSectionData GetSectionData(SectionType sectionType)
        {
            if (!sections.TryGetValue(sectionType, out var section))
                sections[sectionType] = section = new TableSectionData(0, 0);
            return section;
        }
    }

    public partial class ViewSchedule : View
    {
        readonly TableData data = new TableData();
        ScheduleDefinition definition;

        public ScheduleDefinition Definition => definition ?? (definition = new ScheduleDefinition(this));
        internal ElementId CategoryId { get; set; } = ElementId.InvalidElementId;

        public TableData GetTableData() => data;

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId) =>
            document.CreateElement(new ViewSchedule { CategoryId = categoryId });
    }

    public partial class TableSectionData
    {
        public bool AllowOverrideCellStyle(int row, int column) => IsRow(row);
    }
}

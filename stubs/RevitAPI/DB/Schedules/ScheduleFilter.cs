// Part of the stand-in for Autodesk Revit: a filter of a schedule (a field compared with a value).
namespace Autodesk.Revit.DB
{
    public enum ScheduleFilterType { Equal = 0, NotEqual = 1 }

    public partial class ScheduleFilter
    {
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value)
        {
            FieldId = fieldId;
            FilterType = filterType;
            Value = value;
        }

        public ScheduleFieldId FieldId { get; set; }
        public ScheduleFilterType FilterType { get; set; }
        internal string Value { get; }

        public string GetStringValue() => Value;
    }
}

// Part of the stand-in for Autodesk Revit: a schedule filter of a whole number, and a sort field's header.
namespace Autodesk.Revit.DB
{
    public partial class ScheduleFilter
    {
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value) : this(fieldId, filterType, value.ToString()) { }
    }

    public partial class ScheduleSortGroupField
    {
        public bool ShowHeader { get; set; }
    }
}

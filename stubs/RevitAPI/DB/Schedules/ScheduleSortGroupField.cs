// Part of the stand-in for Autodesk Revit: a field a schedule sorts or groups its rows by.
namespace Autodesk.Revit.DB
{
    public enum ScheduleSortOrder { Ascending = 0 }

    public partial class ScheduleSortGroupField
    {
        public ScheduleSortGroupField() { }
        public ScheduleSortGroupField(ScheduleFieldId fieldId) { FieldId = fieldId; }

        public ScheduleFieldId FieldId { get; set; }
        public ScheduleSortOrder SortOrder { get; set; }
    }
}

// Part of the stand-in for Autodesk Revit: a field of a schedule keeps its own format options.
namespace Autodesk.Revit.DB
{
    public partial class ScheduleField
    {
        FormatOptions formatOptions = new FormatOptions();

        internal ScheduleField() { }

        public FormatOptions GetFormatOptions() => formatOptions;
        public void SetFormatOptions(FormatOptions formatOptions) => this.formatOptions = formatOptions;
    }
}

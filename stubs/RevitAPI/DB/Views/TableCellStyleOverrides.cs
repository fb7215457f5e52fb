// Part of the stand-in for Autodesk Revit: which parts of a table cell's style override the defaults.
namespace Autodesk.Revit.DB
{
    public partial class TableCellStyleOverrideOptions
    {
        public bool BackgroundColor { get; set; }
    }

    public partial class TableCellStyle
    {
        TableCellStyleOverrideOptions overrideOptions = new TableCellStyleOverrideOptions();

        public TableCellStyleOverrideOptions GetCellStyleOverrideOptions() => new TableCellStyleOverrideOptions { BackgroundColor = overrideOptions.BackgroundColor };
        public void SetCellStyleOverrideOptions(TableCellStyleOverrideOptions options) => overrideOptions = options;
    }
}

// Part of the stand-in for Autodesk Revit: which settings of a cell style override the table's.
namespace Autodesk.Revit.DB
{
    public partial class TableCellStyleOverrideOptions
    {
        public bool BackgroundColor { get; set; }
    }

    public partial class TableCellStyle
    {
        TableCellStyleOverrideOptions overrideOptions = new TableCellStyleOverrideOptions();

        public TableCellStyleOverrideOptions GetCellStyleOverrideOptions() => overrideOptions;
        public void SetCellStyleOverrideOptions(TableCellStyleOverrideOptions options) => overrideOptions = options;
    }
}

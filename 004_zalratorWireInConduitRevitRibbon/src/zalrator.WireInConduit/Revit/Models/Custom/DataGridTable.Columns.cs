using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace zalrator.WireInConduit.Revit.Models.Custom
{
    public partial class DataGridTable
    {
        /// <summary>
        /// Header and cells of the column centered; the header style is the one the column's tooltip is added to
        /// </summary>
        private void SetColumnCenter(DataGridColumn column)
        {
            column.HeaderStyle = new Style(typeof(DataGridColumnHeader));
            column.HeaderStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            column.CellStyle = new Style(typeof(DataGridCell));
            column.CellStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
        }
    }
}

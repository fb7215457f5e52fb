/*
 * Finds the generated row and cell containers of a WPF DataGrid by index, by selection or by
 * focus. Rows and cell presenters may not exist yet while they are virtualized, so GetRow and
 * GetCell force a layout pass and scroll the target into view before trying again. GetVisualChild
 * does the depth-first visual-tree search used to locate the cells presenter inside a row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit.Models.Custom.Utilities
{
    public static class DataGridExtensions
    {
        public static DataGridRow GetRow(this DataGrid grid, int rowIndex)
        {
            // ContainerFromIndex returns null for a row that has no generated container.
            var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                grid.UpdateLayout();
                // Items[rowIndex] throws for an index outside the item collection, so callers must
                // pass a valid index.
                grid.ScrollIntoView(grid.Items[rowIndex]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }

        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            var index = grid.SelectedIndex;
            if (index >= 0)
                return (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(grid.SelectedIndex);
            return null;
        }

        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
        {
            if (row == null) return null;

            var presenter = GetVisualChild<DataGridCellsPresenter>(row);

            if (presenter == null)
            {
                // Scrolling to both the row item and the column generates the cell before the
                // presenter is searched again.
                grid.ScrollIntoView(row.Item, grid.Columns[column]);
                grid.UpdateLayout();
                presenter = GetVisualChild<DataGridCellsPresenter>(row);
            }

            // Cell containers are indexed by column position, so column 2 is the third cell of the
            // presenter.
            return (DataGridCell)presenter?.ItemContainerGenerator.ContainerFromIndex(column);
        }

        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            var rowContainer = grid.GetRow(row);
            var cell = grid.GetCell(rowContainer, column);
            return cell;
        }

        public static DataGridCell GetSelectedCell(this DataGrid grid)
        {
            var row = grid.GetSelectedRow();
            if (row != null)
            {
                for (int columnIndex = 0; columnIndex < grid.Columns.Count; columnIndex++)
                {
                    DataGridCell cell = grid.GetCell(row, columnIndex);

                    // Returns the first cell, left to right, whose IsFocused flag is set; null
                    // when none is or no row is selected.
                    if (cell.IsFocused)
                    {
                        return cell;
                    }
                }
            }
            return null;
        }

        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                // Pre-order search: each child is tested before its descendants, and the first
                // match anywhere stops the loop, so the shallowest leftmost match wins.
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }
}

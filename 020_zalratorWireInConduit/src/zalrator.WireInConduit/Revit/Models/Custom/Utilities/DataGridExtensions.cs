/*
 * Finds the row and cell containers of a DataGrid and searches the visual tree for descendants of
 * a given type. Under virtualization a container may not exist yet, so GetRow and GetCell force a
 * layout pass and scroll the target into view, then look again. The index and selected-cell
 * overloads are built on these, and GetVisualChild is the shared tree search.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit.Models.Custom.Utilities;

public static class DataGridExtensions
{
    /// <summary>
    /// If the row container is not generated, layout is updated and the item scrolled into view
    /// before retrying; the result can still be null. A bad index throws from Items.
    /// </summary>
    public static DataGridRow? GetRow(this DataGrid grid, int rowIndex)
    {
        var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(rowIndex);

        if (row == null)
        {
            grid.UpdateLayout();
            grid.ScrollIntoView(grid.Items[rowIndex]);
            row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
        }
        return row;
    }

    /// <summary>
    /// Returns null when nothing is selected or the row container is not realized.
    /// </summary>
    public static DataGridRow? GetSelectedRow(this DataGrid grid)
    {
        if (grid.SelectedIndex >= 0)
        {
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(grid.SelectedIndex);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// If the cells presenter is missing, the row and column are scrolled into view and laid out
    /// before retrying; returns null if it is still absent.
    /// </summary>
    public static DataGridCell? GetCell(this DataGrid grid, DataGridRow? row, int column)
    {
        if (row == null)
            return null;

        DataGridCellsPresenter? prs = GetVisualChild<DataGridCellsPresenter>(row);

        if (prs == null)
        {
            grid.ScrollIntoView(row.Item, grid.Columns[column]);
            grid.UpdateLayout();
            prs = GetVisualChild<DataGridCellsPresenter>(row);
        }

        var cell = (DataGridCell?)prs?.ItemContainerGenerator.ContainerFromIndex(column);
        return cell;
    }

    public static DataGridCell? GetCell(this DataGrid grid, int row, int column)
    {
        DataGridRow? rowContainer = GetRow(grid, row);
        return GetCell(grid, rowContainer, column);
    }

    /// <summary>
    /// Returns the first focused cell in the selected row, checking columns by index, or null.
    /// </summary>
    public static DataGridCell? GetSelectedCell(this DataGrid grid)
    {
        var rowContainer = GetSelectedRow(grid);
        if (rowContainer != null)
        {
            for (int column = 0; column < grid.Columns.Count; column++)
            {
                var cell = grid.GetCell(rowContainer, column);
                if (cell.IsFocused)
                {
                    return cell;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Searches depth first: each child's subtree is fully searched before its next sibling, and
    /// the first T found is returned, or null.
    /// </summary>
    public static T? GetVisualChild<T>(Visual parent) where T : Visual
    {
        T? child = default(T);
        int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < numVisuals; i++)
        {
            var v = (Visual)VisualTreeHelper.GetChild(parent, i);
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

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using zalrator.WireInConduit.Revit.Models.Custom.Utilities;
using zalrator.Windows.Controls.Extensions;

namespace zalrator.WireInConduit.Revit.Models.Custom;

public partial class DataGridTable : DataGrid
{
    public List<string> Headers { get; set; } = new List<string>();
    /// <summary>
    /// Filled only during column generation, from properties carrying DisplayAttribute; the group
    /// methods read the GroupName stored here.
    /// </summary>
    private Dictionary<DataGridColumn, DisplayAttribute> DisplayColumns = new Dictionary<DataGridColumn, DisplayAttribute>();

    public DataGridTable()
    {
        // Handlers are attached before Setup sets AutoGenerateColumns, so column generation always
        // goes through DataGrid_AutoGeneratingColumn.
        AddHandlePreviewKeyDown();
        Setup();
    }

    private void Setup()
    {
        // Grid lines use light grey at 30% opacity.
        SolidColorBrush brush = new SolidColorBrush();
        brush.Color = Color.FromRgb(0xD3, 0xD3, 0xD3);
        brush.Opacity = 0.3;

        this.HorizontalGridLinesBrush = brush;
        this.VerticalGridLinesBrush = brush;

        this.SelectionMode = DataGridSelectionMode.Extended;
        this.SelectionUnit = DataGridSelectionUnit.Cell;

        // Alternating rows use the same grey at only 10% opacity, so rows are told apart without
        // hiding the grid lines.
        SolidColorBrush brush2 = new SolidColorBrush();
        brush2.Color = Color.FromRgb(0xD3, 0xD3, 0xD3);
        brush2.Opacity = 0.1;
        this.AlternatingRowBackground = brush2;

        this.CanUserAddRows = false;
        this.CanUserReorderColumns = true;
        this.CanUserResizeColumns = true;
        this.CanUserSortColumns = true;
        this.CanUserResizeRows = false;
        // Each public property of the item type yields one column, passed through
        // DataGrid_AutoGeneratingColumn.
        this.AutoGenerateColumns = true;
        this.HeadersVisibility = DataGridHeadersVisibility.Column;
        this.RowHeight = 24;

        // EnableBidingBackGround later adds to this same style. Each row's tooltip is bound to its
        // item's ToolTip property.
        this.RowStyle = new Style(typeof(DataGridRow));
        this.RowStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("ToolTip")));
    }

    /// <summary>
    /// Replaces the alternating row colour with each item's own Background property, bound through
    /// the RowStyle created in Setup.
    /// </summary>
    public void EnableBidingBackGround()
    {
        this.CanUserSortColumns = true;
        this.AlternatingRowBackground = null;
        this.RowStyle.Setters.Add(new Setter(Control.BackgroundProperty, new Binding("Background")));
    }

    void AddHandlePreviewKeyDown()
    {
        // PreviewKeyDown sees keys before the cells and their editors handle them.
        this.PreviewKeyDown += (s, e) =>
        {
            if (e.Key == Key.F5)
            {
                RefreshDataGrid(this);
                return;
            }
            // When the key comes from a text box being edited, Delete is left to remove characters
            // rather than clear whole cells.
            if (e.Key == Key.Delete && e.OriginalSource is not System.Windows.Controls.Primitives.TextBoxBase)
            {
                ClearSelectedDataGrid();
            }
            // Pastes only when Control is the sole modifier held, so Ctrl+Shift+V does not paste.
            if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                PasteSelectedDataGrid();
            }
        };

        this.CurrentCellChanged += DataGrid_CurrentCellChanged;
        this.CellEditEnding += DataGrid_CellEditEnding;
        this.Loaded += DataGrid_Loaded;
        this.AutoGeneratingColumn += DataGrid_AutoGeneratingColumn;
        this.PreviewTextInput += DataGrid_PreviewTextInput;
    }

    /// <summary>
    /// Only template columns that are not already editing and not read-only can start an edit from
    /// typing.
    /// </summary>
    private bool CanEditCell(DataGridCell cell)
    {
        if (cell.Column is not DataGridTemplateColumn)
            return false;
        return !cell.IsEditing && !cell.IsReadOnly;
    }

    /// <summary>
    /// When a character is typed on such a cell, the edit begins and the first TextBox inside the
    /// cell is focused with its text selected.
    /// </summary>
    private void DataGrid_PreviewTextInput(object? sender, TextCompositionEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text))
            return;

        if (e.Source is DataGrid dataGrid)
        {
            if (e.OriginalSource is DataGridCell cell)
            {
                if (CanEditCell(cell))
                {
                    dataGrid.BeginEdit();
                    var textBox = DataGridExtensions.GetVisualChild<TextBox>(cell);
                    textBox?.Focus();
                    textBox?.SelectAll();
                }
            }
        }
    }

    /// <summary>
    /// Only columns recorded in DisplayColumns whose GroupName equals groupName are affected; all
    /// other columns keep their visibility.
    /// </summary>
    public void SetDisplayColumnVisibility(string groupName, bool visible = true)
    {
        foreach (var item in DisplayColumns)
        {
            if (item.Value.GroupName == groupName)
            {
                item.Key.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Toggle Visibility DataGridColumn
    /// </summary>
    public void SetDisplayColumnVisibilityToggle(string groupName)
    {
        // Each matching column is flipped on its own, so a group with mixed visibility stays
        // mixed.
        foreach (var item in DisplayColumns)
        {
            if (item.Value.GroupName == groupName)
            {
                var col = item.Key;
                var visible = col.Visibility == Visibility.Visible;
                col.Visibility = !visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Every column is first fixed at its current rendered pixel width, then only the
    /// DisplayColumns are set back to size to their content.
    /// </summary>
    public void SetDisplayColumnLengthToggle()
    {
        foreach (var col in this.Columns)
        {
            col.Width = new DataGridLength(col.ActualWidth, DataGridLengthUnitType.Pixel);
        }

        foreach (var item in DisplayColumns)
        {
            item.Key.Width = DataGridLength.Auto;
        }
    }

    public void SetDataGridLengthAuto()
    {
        foreach (var col in this.Columns)
        {
            col.Width = DataGridLength.Auto;
        }

        foreach (var item in DisplayColumns)
        {
            item.Key.Width = DataGridLength.Auto;
        }
    }

    /// <summary>
    /// Alpha is the brush opacity from 0 to 1, 0.05 by default. Any CellStyle the matching columns
    /// already had is replaced, and their text is forced to black.
    /// </summary>
    public void SetDisplayColumnBackground(string groupName, byte red, byte green, byte blue, double alpha = 0.05)
    {
        foreach (var item in DisplayColumns)
        {
            if (item.Value.GroupName == groupName)
            {
                var col = item.Key;
                SolidColorBrush treeColor = new SolidColorBrush();
                treeColor.Color = Color.FromRgb(red, green, blue);
                treeColor.Opacity = alpha;

                try
                {
                    col.CellStyle = new Style(typeof(DataGridCell));
                    col.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, treeColor));
                    col.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Attributes are applied in the order they are listed, so a later DisplayAttribute header
    /// overrides an earlier DisplayName. MinLength and MaxLength are reused as pixel width limits.
    /// </summary>
    private void SetPropertyDescriptor(DataGridAutoGeneratingColumnEventArgs e)
    {
        if (e.PropertyDescriptor is PropertyDescriptor descriptor)
        {
            foreach (var item in descriptor.Attributes)
            {
                if (item is BrowsableAttribute browsable)
                {
                    if (!browsable.Browsable)
                    {
                        e.Cancel = true;
                    }
                }

                if (item is DisplayNameAttribute displayName)
                {
                    e.Column.Header = displayName.DisplayName;
                }

                if (item is DisplayAttribute display)
                {
                    // The column is recorded even when a Browsable(false) attribute has cancelled
                    // it.
                    DisplayColumns.Add(e.Column, display);
                    e.Column.Header = display.Name;
                    if (display.GroupName != null)
                    {
                        // Grouped columns start hidden until SetDisplayColumnVisibility or the
                        // toggle shows them.
                        e.Column.Visibility = Visibility.Collapsed;
                    }
                }

                if (item is ReadOnlyAttribute readOnly)
                {
                    e.Column.IsReadOnly = readOnly.IsReadOnly;
                }

                if (item is MinLengthAttribute minLength)
                {
                    e.Column.MinWidth = minLength.Length;
                }
                if (item is MaxLengthAttribute maxLength)
                {
                    e.Column.MaxWidth = maxLength.Length;
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any item has a property named propertyName plus "s", e.g. "Wire" and
    /// "Wires". A null or empty source gives false.
    /// </summary>
    private bool HasPropertyPlurall(object DataContext, string propertyName)
    {
        var property = propertyName + "s";

        if (DataContext is IEnumerable enumeratedDataContext)
        {
            foreach (var value in enumeratedDataContext)
            {
                if (value.GetType().TryGetProperty(property) is PropertyInfo pi)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void DataGrid_AutoGeneratingColumn(object? sender, DataGridAutoGeneratingColumnEventArgs e)
    {
        string propertyName = e.PropertyName;

        // Properties typed as object get a value column; properties with a plural list sibling get
        // a combo box that shows each entry's Name.
        if (e.PropertyType.Equals(typeof(object)))
        {
            var dataGridUtilities = new DataGridUtilities();
            e.Column = dataGridUtilities.NewColumnValue(propertyName);
        }
        else if (this.HasPropertyPlurall(this.ItemsSource, propertyName))
        {
            var dataGridUtilities = new DataGridUtilities();
            e.Column = dataGridUtilities.NewColumnComboBox(propertyName, "Name");
        }

        SetPropertyDescriptor(e);
        SetColumnCenter(e.Column);

        // Columns.Count does not yet include the column being generated, so it equals that
        // column's index; e.g. the third column takes Headers[2], overriding attribute headers. An
        // out-of-range index is ignored.
        try { e.Column.Header = Headers[this.Columns.Count]; } catch { }

        try
        {
            // Adding and then trimming the newline strips any leading or trailing newlines from
            // the header text. A missing HeaderStyle makes the Add throw, which is caught.
            string tooltip = Headers[this.Columns.Count];
            tooltip += "\n";
            tooltip = tooltip.Trim('\n');
            e.Column.HeaderStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, tooltip));
        }
        catch { }
    }

    /// <summary>
    /// On load every column gets an equal star share of the width and a minimum of at least 32
    /// pixels, which also replaces widths set during generation.
    /// </summary>
    private void DataGrid_Loaded(object sender, RoutedEventArgs e)
    {
        var columns = this.Columns;
        var tt = columns.AsParallel();
        foreach (var column in tt)
        {
            column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            if (column.MinWidth < 32)
            {
                column.MinWidth = 32;
            }
        }
    }

    /// <summary>
    /// Selected cells are grouped into rows by runs of the same item in SelectedCells order. The
    /// clipboard table is tiled over them using modulo: a two-row, one-column clipboard [a],[b]
    /// pasted into four single-cell rows gives a, b, a, b.
    /// </summary>
    private void PasteSelectedDataGrid()
    {
        var dataGrid = this;
        List<List<DataGridCellInfo>> cellsSelected = new List<List<DataGridCellInfo>>();
        if (!dataGrid.SelectedCells.Any())
            return;

        var lastRow = dataGrid.SelectedCells.First().Item;
        var cells = new List<DataGridCellInfo>();
        cellsSelected.Add(cells);
        foreach (var cellInformation in dataGrid.SelectedCells)
        {
            if (!lastRow.Equals(cellInformation.Item))
            {
                cells = new List<DataGridCellInfo>();
                cellsSelected.Add(cells);
            }
            cells.Add(cellInformation);
            lastRow = cellInformation.Item;
        }

        var items = ClipboardUtil.GetTable();

        int clipboardCountRow = items.Count;
        // Starting at 1 keeps the column modulo from dividing by zero. An empty clipboard still
        // makes the row modulo throw, which is caught per cell, so nothing is written.
        int clipboardCountColumn = 1;
        for (int row = 0; row < clipboardCountRow; row++)
        {
            clipboardCountColumn = Math.Max(items[row].Count, clipboardCountColumn);
        }

        for (int indexRow = 0; indexRow < cellsSelected.Count; indexRow++)
        {
            List<DataGridCellInfo> clist = cellsSelected[indexRow];
            for (int indexCol = 0; indexCol < clist.Count; indexCol++)
            {
                DataGridCellInfo cellInformation = clist[indexCol];
                try
                {
                    // A short clipboard row throws out of range here and only that cell is
                    // skipped.
                    var value = items[indexRow % clipboardCountRow][indexCol % clipboardCountColumn];
                    SetDataGridCellInfoObject(cellInformation, value);
                }
                catch { }
            }
        }

        RefreshDataGrid(dataGrid);
    }

    /// <summary>
    /// Clears every selected cell, then refreshes once; any failure stops the remaining cells.
    /// </summary>
    private void ClearSelectedDataGrid()
    {
        try
        {
            var dataGrid = this;
            foreach (DataGridCellInfo cellInfo in dataGrid.SelectedCells)
            {
                ClearDataGridCellInfoObject(cellInfo);
            }
            RefreshDataGrid(dataGrid);
        }
        catch
        {
        }
    }

    /// <summary>
    /// True only after a committed edit while more than one cell was selected; consumed by
    /// DataGrid_CurrentCellChanged.
    /// </summary>
    public bool Changed { get; set; } = false;
    public DataGridCellInfo DataGridCellChanged { get; set; }
    public List<DataGridCellInfo> DataGridCellSelected { get; set; }

    /// <summary>
    /// At CellEditEnding the new value has not yet reached the item, so only the edited cell and a
    /// snapshot of the selection are stored. Cancelled edits are ignored.
    /// </summary>
    private void DataGrid_CellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
    {
        if (e.EditAction != DataGridEditAction.Commit)
            return;

        var dataGrid = this;
        DataGridCellChanged = new DataGridCellInfo(e.Row.Item, e.Column);
        DataGridCellSelected = dataGrid.SelectedCells.ToList();
        Changed = DataGridCellSelected.Count > 1;
    }

    /// <summary>
    /// Runs once per committed multi-cell edit. It reads the value now stored in the edited cell's
    /// item and writes it into every selected cell, the edited one included.
    /// </summary>
    private void DataGrid_CurrentCellChanged(object? sender, EventArgs e)
    {
        if (!Changed)
            return;

        Changed = false;
        if (DataGridCellChanged.Column?.ClipboardContentBinding is not Binding)
            return;
        var objectOld = GetDataGridCellInfoObject(DataGridCellChanged);
        foreach (DataGridCellInfo cellInfo in DataGridCellSelected)
        {
            SetDataGridCellInfoObject(cellInfo, objectOld);
        }

        try
        {
            var dataGrid = this;
            RefreshDataGrid(dataGrid);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Refreshing the default view re-reads all items. The previous current cell is then re-added
    /// to the selection and restored, so the cursor stays where it was.
    /// </summary>
    private void RefreshDataGrid(DataGrid grid)
    {
        try
        {
            var cellInfo = grid.CurrentCell;
            CollectionViewSource.GetDefaultView(grid.Items).Refresh();
            grid.SelectedCells.Add(cellInfo);
            grid.CurrentCell = new DataGridCellInfo(cellInfo.Item, cellInfo.Column);
        }
        catch
        {
        }
    }

    private object GetDataGridCellInfoObject(DataGridCellInfo cellInfo)
    {
        // Only the first path segment is used, e.g. "Wire.Name" reads the Wire property. The
        // column's binding must be a Binding or the cast throws.
        string propertyName = ((Binding)cellInfo.Column.ClipboardContentBinding).Path.Path.Split('.').First();
        var pi = cellInfo.Item.GetType().TryGetProperty(propertyName);
        if (pi != null)
        {
            return pi.GetValue(cellInfo.Item);
        }
        return null;
    }

    /// <summary>
    /// Both attempts always run. For a string property the final value is the empty string; for
    /// other types the empty string fails the direct set, and the fallback clears the value to
    /// null.
    /// </summary>
    private void ClearDataGridCellInfoObject(DataGridCellInfo cellInfo)
    {
        try
        {
            SetDataGridCellInfoObject(cellInfo, null);
        }
        catch
        {
        }

        try
        {
            SetDataGridCellInfoObject(cellInfo, "");
        }
        catch
        {
        }
    }

    /// <summary>
    /// Read-only columns and columns without a Binding are skipped. A list match returns early;
    /// otherwise the value is assigned directly, and if that fails it is converted from text.
    /// </summary>
    private void SetDataGridCellInfoObject(DataGridCellInfo cellInfo, object value)
    {
        var column = cellInfo.Column;
        if (column.IsReadOnly)
        {
            return;
        }

        if (column.ClipboardContentBinding is not Binding binding)
            return;
        string propertyName = binding.Path.Path.Split('.').First();
        var pi = cellInfo.Item.GetType().TryGetProperty(propertyName);
        // Plural sibling lookup, e.g. Conduit with Conduits; when present, text is matched against
        // that list.
        var pic = cellInfo.Item.GetType().TryGetProperty(propertyName + "s");

        // DataGridComboBoxColumn // SelectedItemBinding
        if (pic != null)
        {
            try
            {
                var listObject = pic.GetValue(cellInfo.Item) as IList;
                if (listObject != null)
                {
                    // Blank text sets the property to null. A null value or entry names throw
                    // here, are caught, and fall through to the direct assignment below.
                    string name = value.ToString().Trim();

                    if (name.Equals(string.Empty))
                    {
                        pi.SetValue(cellInfo.Item, null);
                        return;
                    }

                    foreach (var item in listObject)
                    {
                        if (GetMethodName(item).Trim().Equals(name))
                        {
                            pi.SetValue(cellInfo.Item, item);
                            return;
                        }
                    }
                }
            }
            catch { }
        }

        if (pi != null)
        {
            try
            {
                pi.SetValue(cellInfo.Item, value);
            }
            catch
            {
                try
                {
                    // The type comes from the current value, then a Nullable underlying type, then
                    // the declared type; e.g. an int? property holding null is treated as int.
                    var type = pi.GetValue(cellInfo.Item)?.GetType() ?? Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                    var valueString = value.ToString();

                    if (valueString == "")
                    {
                        pi.SetValue(cellInfo.Item, null, null); // Clear Value
                    }
                    else if (type.Equals(typeof(double)))
                    {
                        double doub = 0;
                        // A comma is read as the decimal point, so "1,5" becomes 1.5; text that
                        // still does not parse leaves the value unchanged.
                        valueString = valueString.Replace(",", ".");
                        if (Double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out doub))
                        {
                            pi.SetValue(cellInfo.Item, doub);
                        }
                    }
                    else if (type.Equals(typeof(int)))
                    {
                        double doub = 0;
                        valueString = valueString.Replace(",", ".");
                        if (Double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out doub))
                        {
                            // The cast truncates, so "2,7" stores 2.
                            pi.SetValue(cellInfo.Item, (int)doub);
                        }
                    }
                    else if (type.Equals(typeof(char)))
                    {
                        // Only the first character is kept; empty text was handled above.
                        pi.SetValue(cellInfo.Item, valueString[0]);
                    }
                    else if (type.Equals(typeof(bool)))
                    {
                        // Case-insensitive; text other than true or false, and types not listed
                        // here, leave the value unchanged.
                        valueString = valueString.ToLower();
                        if (valueString == "true")
                        {
                            pi.SetValue(cellInfo.Item, true);
                        }
                        else if (valueString == "false")
                        {
                            pi.SetValue(cellInfo.Item, false);
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Reads Name through a public get_Name method, falling back to a property lookup. Returns null
    /// when neither exists or the value is not a string.
    /// </summary>
    public string GetMethodName(object obj)
    {
        string propertyName = "Name";
        string methodName = "get_" + propertyName;
        var method = obj.GetType().GetMethod(methodName);
        if (method != null)
        {
            return method.Invoke(obj, new Object[] { }) as string;
        }
        else
        {
            var pi = obj.GetType().TryGetProperty(propertyName);
            if (pi != null)
            {
                return pi.GetValue(obj, null) as string;
            }
        }
        return null;
    }
}

static class TypeGetExtension
{
    /// <summary>
    /// GetProperty throws AmbiguousMatchException when several properties share a name, e.g. one
    /// hidden with new; the fallback then returns the first match. Returns null when none exists.
    /// </summary>
    public static PropertyInfo? TryGetProperty(this Type type, string name)
    {
        if (name is null)
            throw new ArgumentNullException(nameof(name));

        try
        {
            return type.GetProperty(name);
        }
        catch (Exception)
        {
        }

        return type.GetProperties().FirstOrDefault(e => e.Name == name);
    }

    /// <summary>
    /// Overloaded methods make GetMethod ambiguous; the fallback then picks the first method with
    /// that name.
    /// </summary>
    public static MethodInfo? TryGetMethod(this Type type, string name)
    {
        if (name is null)
            throw new ArgumentNullException(nameof(name));

        try
        {
            return type.GetMethod(name);
        }
        catch (Exception)
        {
        }

        return type.GetMethods().FirstOrDefault(e => e.Name == name);
    }
}

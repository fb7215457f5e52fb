/*
 * Extends a WPF DataGrid with cell-level selection, columns generated from data-annotation
 * attributes, and spreadsheet-style editing that writes values straight into the bound items by
 * reflection. Column generation reads the attributes of each property, swaps in value or combo-box
 * columns, and records every column carrying a DisplayAttribute so that whole groups can later be
 * shown, hidden, locked or tinted. Ctrl+V tiles the clipboard table over the selected cells,
 * Delete clears them, and committing an edit while several cells are selected copies the new value
 * to all of them once the current cell moves. Every one of these writes goes through CtrlV(cell,
 * value), and the grid view is refreshed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CircuitParameterHelpers;
using zalrator.WireInConduit.Revit.Models.Custom.Utilities;

namespace zalrator.WireInConduit.Revit.Models.Custom
{
    public partial class DataGridTable : DataGrid
    {
        /// <summary>
        /// Positional header overrides: the n-th column kept during auto-generation takes
        /// Headers[n]; columns beyond the list keep their attribute or property-name header.
        /// </summary>
        public List<string> Headers { get; set; } = new List<string>();

        /// <summary>
        /// Filled only during auto-generation, with one entry for each generated column whose
        /// property has a DisplayAttribute; the group methods below act only on these columns.
        /// </summary>
        private Dictionary<DataGridColumn, DisplayAttribute> _displayAttributes = new Dictionary<DataGridColumn, DisplayAttribute>();

        public DataGridTable()
        {
            // Handlers are attached before the defaults are applied, so AutoGeneratingColumn is
            // already wired when AutoGenerateColumns turns generation on.
            this.ApplyKeyPaste();
            this.ApplyDefaultDataGrid();
        }

        private void ApplyDefaultDataGrid()
        {
            // Grid lines use light grey at 30% opacity; alternate rows use the same grey at 10%.
            var line = new SolidColorBrush();
            line.Color = Color.FromRgb(211, 211, 211);
            line.Opacity = 0.3;
            this.HorizontalGridLinesBrush = line;
            this.VerticalGridLinesBrush = line;

            this.SelectionMode = DataGridSelectionMode.Extended;
            // Cell-unit extended selection lets the user select several individual cells, which is
            // what the multi-cell paste and fill routines iterate over.
            this.SelectionUnit = DataGridSelectionUnit.Cell;

            var alternating = new SolidColorBrush();
            alternating.Color = Color.FromRgb(211, 211, 211);
            alternating.Opacity = 0.1;
            this.AlternatingRowBackground = alternating;

            CanUserAddRows = false;
            CanUserReorderColumns = true;
            CanUserResizeColumns = true;
            CanUserSortColumns = true;
            CanUserResizeRows = false;
            AutoGenerateColumns = true;
            HeadersVisibility = DataGridHeadersVisibility.Column;
            RowHeight = 24;
            // A fresh row style replaces any existing one, so every row's tooltip is bound to a
            // path from the string table on its own item.
            RowStyle = new Style(typeof(DataGridRow));
            this.RowStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding(global::Resources.StringTable.Text287())));
        }

        public void EnableBidingBackGround()
        {
            this.CanUserSortColumns = true;

            // DataGridRow applies AlternatingRowBackground to alternate rows in place of its own
            // Background, so the stripe is cleared to let the bound colour show on every row.
            this.AlternatingRowBackground = null;

            // Adds to the row style created in ApplyDefaultDataGrid; row backgrounds then come
            // from a property on each bound item.
            this.RowStyle.Setters.Add(new Setter(BackgroundProperty, new Binding(global::Resources.StringTable.Text288())));
        }

        #region Paste

        private void ApplyKeyPaste()
        {
            this.PreviewKeyDown += DataGridTable_PreviewKeyDown;
            // CurrentCellChanged, not SelectionChanged, drives the multi-cell fill that follows a
            // committed edit.
            this.CurrentCellChanged += DataGridTable_SelectionChanged;
            this.CellEditEnding += DataGridTable_CellEditEnding;
            this.Loaded += DataGridTable_Loaded;
            this.AutoGeneratingColumn += DataGridTable_AutoGeneratingColumn;
            this.PreviewTextInput += DataGridTable_PreviewTextInput;
        }

        private bool Grid_IsEditable(DataGridCell dgc)
        {
            // Only template columns qualify, and only when the cell is neither already editing nor
            // read-only.
            return dgc.Column is DataGridTemplateColumn && !dgc.IsEditing && !dgc.IsReadOnly;
        }

        private static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            // The generated content element's Parent is the DataGridCell; null when the content
            // isn't generated, for example when the row is virtualized.
            var fe = cellInfo.Column.GetCellContent(cellInfo.Item);
            return (DataGridCell)fe?.Parent;
        }

        private void DataGridTable_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text)) return;

            if (e.Source is DataGrid dataGrid)
            {
                var originalSource = e.OriginalSource as DataGridCell;

                // Typing into an idle template cell opens its editor and moves focus to the first
                // TextBox inside it.
                if (originalSource is DataGridCell cell && Grid_IsEditable(cell))
                {
                    dataGrid.BeginEdit();
                    var textBox = DataGridExtensions.GetVisualChild<TextBox>(cell);
                    textBox?.Focus();

                    if (textBox == null) return;
                    // Selects the editor's existing text.
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Shows or collapses every recorded column whose GroupName equals groupName; passing null
        /// targets recorded columns that have no group.
        /// </summary>
        public void SetDisplayColumnVisibility(string groupName, bool visible = true)
        {
            foreach (var item in _displayAttributes)
            {
                if (item.Value.GroupName == groupName)
                {
                    item.Key.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Each matching column flips independently, so a group with mixed visibility stays mixed,
        /// only inverted.
        /// </summary>
        public void SetDisplayColumnVisibilityToggle(string groupName)
        {
            foreach (var item in _displayAttributes)
            {
                if (item.Value.GroupName == groupName)
                {
                    var column = item.Key;
                    var visible = column.Visibility == Visibility.Visible;
                    column.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Locks or unlocks a group; CtrlV checks the column's IsReadOnly, so locked groups also
        /// ignore paste, delete and fill.
        /// </summary>
        public void SetReadOnlyColumn(string groupName, bool isReadOnly = true)
        {
            foreach (var item in _displayAttributes)
            {
                if (item.Value.GroupName == groupName)
                {
                    item.Key.IsReadOnly = isReadOnly;
                }
            }
        }

        /// <summary>
        /// Edit snapshot shared by CellEditEnding and the current-cell-changed handler: _Changed
        /// arms one fill, _DataGridCellChanged is the committed cell, and _DataGridCellSelected is
        /// the selection captured at commit time.
        /// </summary>
        private bool _Changed = false;
        private DataGridCellInfo _DataGridCellChanged;
        private List<DataGridCellInfo> _DataGridCellSelected;
        public bool Changed { get => _Changed; set => _Changed = value; }
        public DataGridCellInfo DataGridCellChanged { get => _DataGridCellChanged; set => _DataGridCellChanged = value; }
        public List<DataGridCellInfo> DataGridCellSelected { get => _DataGridCellSelected; set => _DataGridCellSelected = value; }

        public void SetDisplayColumnLengthToggle()
        {
            foreach (var column in Columns)
            {
                // Freezes each column at its rendered width, so a star-sized column shown at 120
                // px becomes a fixed 120 px before the recorded columns are switched to Auto.
                column.Width = (DataGridLength)column.ActualWidth;
            }
            foreach (var item in _displayAttributes)
            {
                item.Key.Width = DataGridLength.Auto;
            }
        }

        public void SetDataGridLengthAuto()
        {
            foreach (var column in Columns)
            {
                column.Width = DataGridLength.Auto;
            }
            foreach (var item in _displayAttributes)
            {
                item.Key.Width = DataGridLength.Auto;
            }
        }

        /// <summary>
        /// Tints the cells of one group, with opacity defaulting to 0.05 and black text; the new
        /// CellStyle replaces any cell style the column already had.
        /// </summary>
        public void SetDisplayColumnBackground(string groupName, byte red, byte green, byte blue, double alpha = 0.05)
        {
            foreach (var item in _displayAttributes)
            {
                if (item.Value.GroupName == groupName)
                {
                    var column = item.Key;

                    var brush = new SolidColorBrush();
                    brush.Color = Color.FromRgb(red, green, blue);

                    brush.Opacity = alpha;

                    try
                    {
                        column.CellStyle = new Style(typeof(DataGridCell));
                        column.CellStyle.Setters.Add(new Setter(DataGridCell.BackgroundProperty, brush));
                        column.CellStyle.Setters.Add(new Setter(DataGridCell.ForegroundProperty, Brushes.Black));
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the final column object, after any replacement in the generating handler, so the
        /// dictionary and header settings land on the column actually shown.
        /// </summary>
        private void ApplyColumnAttributes(DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyDescriptor is PropertyDescriptor Property)
            {
                var attributes = Property.Attributes;
                foreach (var attribute in attributes)
                {
                    if (attribute is BrowsableAttribute Browsable && Browsable.Browsable == false)
                    {
                        // Cancelling stops the column from being added but does not stop the loop,
                        // so later attributes still run against e.Column.
                        e.Cancel = true;
                    }
                    if (attribute is DisplayNameAttribute DisplayName)
                    {
                        // DisplayName and DisplayAttribute both set the header; whichever comes
                        // later in the attribute collection wins, and Headers can still override
                        // both.
                        e.Column.Header = DisplayName.DisplayName;
                    }
                    if (attribute is DisplayAttribute Display)
                    {
                        _displayAttributes.Add(e.Column, Display);

                        e.Column.Header = Display.Name;
                        if (Display.GroupName != null)
                        {
                            // A column with a group starts collapsed and appears only after
                            // SetDisplayColumnVisibility or the toggle.
                            e.Column.Visibility = Visibility.Collapsed;
                        }
                    }
                    if (attribute is ReadOnlyAttribute ReadOnly)
                    {
                        e.Column.IsReadOnly = ReadOnly.IsReadOnly;
                    }
                    if (attribute is MinLengthAttribute MinLength)
                    {
                        // Attribute lengths are used directly as pixel widths, so MaxLength(50)
                        // caps the column at 50 px.
                        e.Column.MinWidth = MinLength.Length;
                    }
                    if (attribute is MaxLengthAttribute MaxLength)
                    {
                        e.Column.MaxWidth = MaxLength.Length;
                    }
                }
            }
        }

        /// <summary>
        /// True when any item in the source has a property named property plus the list suffix; an
        /// empty, null or non-enumerable source yields false, so items must already be present at
        /// generation time.
        /// </summary>
        private bool IsList(object obj, string property)
        {
            var listName = property + global::Resources.StringTable.Text289();

            if (obj is IEnumerable Items)
            {
                foreach (object item in Items)
                {
                    var pi = item.GetType().GetPropertyInfo(listName);
                    if (pi != null)
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        private void DataGridTable_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var header = e.PropertyName;
            if (e.PropertyType.Equals(typeof(object)))
            {
                // Properties declared as object get a value column; otherwise a companion list
                // property turns the column into a combo box whose display path comes from the
                // string table.
                e.Column = new DataGridUtilities().NewColumnValue(e.PropertyName);
            }
            else if (IsList(this.ItemsSource, header))
            {
                e.Column = new DataGridUtilities().NewColumnComboBox(header, global::Resources.StringTable.Text290());
            }
            ApplyColumnAttributes(e);
            // The width is set after the attributes, so MinLength and MaxLength are already in
            // place.
            DataGridTable_SetWidthColumn(e.Column);
            try
            {
                // Columns already generated are in Columns, so Count is this column's position
                // among the kept columns: the third kept column reads Headers[2]. An index past
                // the list throws and is swallowed.
                e.Column.Header = Headers[Columns.Count]; //Must be in the last for corrent Columns.Count
            }
            catch { }

            try
            {
                // The header tooltip is the same Headers entry plus a string-table suffix, with
                // newlines trimmed from both ends; any failure leaves the column without a
                // tooltip.
                var rowToolTip = Headers[Columns.Count];
                rowToolTip += global::Resources.StringTable.Text6();
                rowToolTip = rowToolTip.Trim('\n');
                e.Column.HeaderStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, rowToolTip));
            }
            catch { }
        }

        private void DataGridTable_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var column in this.Columns.AsParallel())
            {
                // Every column gets an equal 1* share of the width with at least 32 px, replacing
                // widths set during generation whenever Loaded fires.
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                if (column.MinWidth < 32)
                {
                    column.MinWidth = 32;
                }
            }
        }

        #region Ctrl+V / Delete

        /// <summary>
        /// Pastes the clipboard table over the selection. Selected cells are grouped into rows, a
        /// new group starting whenever the item changes from one cell to the next in SelectedCells
        /// order.
        /// </summary>
        private void CopyTable()
        {
            var dataGrid = this;

            var groups = new List<List<DataGridCellInfo>>();

            // With nothing selected, the clipboard is never read.
            if (!dataGrid.SelectedCells.Any()) return;

            object currentItem = dataGrid.SelectedCells.First().Item;
            var row = new List<DataGridCellInfo>();
            groups.Add(row);

            foreach (DataGridCellInfo cellInfo in dataGrid.SelectedCells)
            {
                if (!currentItem.Equals(cellInfo.Item))
                {
                    row = new List<DataGridCellInfo>();
                    groups.Add(row);
                }
                row.Add(cellInfo);

                currentItem = cellInfo.Item;
            }

            var table = ClipboardUtil.GetTable();

            var rangeY = table.Count;
            // rangeX is the widest clipboard row, at least 1; rangeY is the number of clipboard
            // rows.
            var rangeX = 1;

            {
                var rows = table.Count;
                for (int i = 0; i < rows; i++)
                {
                    rangeX = Math.Max(table[i].Count, rangeX);
                }
            }

            for (int iy = 0; iy < groups.Count; iy++)
            {
                var group = groups[iy];
                for (int ix = 0; ix < group.Count; ix++)
                {
                    var cell = group[ix];
                    try
                    {
                        // Modulo indexing tiles the clipboard: two clipboard rows over five
                        // selected rows give rows 0, 2 and 4 the first clipboard row and rows 1
                        // and 3 the second, and a single value fills every cell. A short row or an
                        // empty table throws here and that cell is skipped.
                        var value = table[iy % rangeY][ix % rangeX];
                        CtrlV(cell, value);
                    }
                    catch { }
                }
            }

            RefreshDataGrid(dataGrid);
        }

        /// <summary>
        /// Clears every selected cell for the Delete key, then refreshes once.
        /// </summary>
        private void CtrlV()
        {
            try
            {
                var dataGrid = this;

                foreach (var selectedCell in dataGrid.SelectedCells)
                {
                    CtrlV(selectedCell);
                }

                RefreshDataGrid(dataGrid);
            }
            catch { }
        }

        private void DataGridTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits leave the snapshot untouched.
            if (e.EditAction != DataGridEditAction.Commit) return;

            var dataGrid = this;
            DataGridCellChanged = new DataGridCellInfo(e.Row.Item, e.Column);
            DataGridCellSelected = dataGrid.SelectedCells.ToList();
            // The fill is armed only when the commit happened with more than one cell selected.
            Changed = DataGridCellSelected.Count > 1;
        }

        /// <summary>
        /// Runs when the current cell changes. After an armed commit, it reads the committed value
        /// back from the item and writes it into every cell of the captured selection, the edited
        /// one included.
        /// </summary>
        private void DataGridTable_SelectionChanged(object sender, EventArgs e)
        {
            if (!Changed) return;
            // The flag is cleared first, so each commit triggers at most one fill.
            Changed = false;
            // CtrlC casts the clipboard binding to Binding, so columns without one are skipped
            // here.
            if (!(DataGridCellChanged.Column?.ClipboardContentBinding is Binding)) return;

            var value = CtrlC(DataGridCellChanged);

            foreach (var cell in DataGridCellSelected)
            {
                CtrlV(cell, value);
            }

            try
            {
                var dataGrid = this;
                RefreshDataGrid(dataGrid);
            }
            catch { }
        }

        /// <summary>
        /// Refreshing the default view re-sorts and re-filters it and redraws values written by
        /// reflection; the current cell is saved first and restored afterwards so the focus and
        /// selection survive.
        /// </summary>
        private void RefreshDataGrid(DataGrid dataGrid)
        {
            try
            {
                var current = dataGrid.CurrentCell;
                CollectionViewSource.GetDefaultView(dataGrid.Items).Refresh();
                dataGrid.SelectedCells.Add(current);
                dataGrid.CurrentCell = new DataGridCellInfo(current.Item, current.Column);
            }
            catch { }
        }

        private object CtrlC(DataGridCellInfo cellInfo)
        {
            // Only the first path segment is used, so a binding on Wire.Size copies the whole Wire
            // object; null when the item has no such property.
            var BindingPath = ((Binding)cellInfo.Column.ClipboardContentBinding).Path.Path.Split('.').First();
            var pi = cellInfo.Item.GetType().GetPropertyInfo(BindingPath);
            if (pi != null)
            {
                var value = pi.GetValue(cellInfo.Item);
                return value;
            }

            return null;
        }

        /// <summary>
        /// Clears a cell in two steps: it first writes null, then writes the string-table marker,
        /// which the typed fallback in CtrlV(cell, value) turns into null for properties that can't
        /// take a string. A string property ends up holding the marker text.
        /// </summary>
        private void CtrlV(DataGridCellInfo cellInfo)
        {
            try
            {
                CtrlV(cellInfo, null);
            }
            catch { }

            try
            {
                CtrlV(cellInfo, global::Resources.StringTable.Text9());
            }
            catch { }
        }

        /// <summary>
        /// Writes value into the cell's item. Read-only columns and columns without a Binding
        /// clipboard binding are ignored, and the target is the top-level property of the binding
        /// path.
        /// </summary>
        private void CtrlV(DataGridCellInfo cellInfo, object value)
        {
            var column = cellInfo.Column;
            if (column.IsReadOnly) return;

            if (!(cellInfo.Column.ClipboardContentBinding is Binding binding)) return;
            var BindingPath = binding.Path.Path.Split('.').First();
            var pi = cellInfo.Item.GetType().GetPropertyInfo(BindingPath);
            // Companion list property: the cell's property name plus the string-table suffix, the
            // same convention IsList uses to create combo-box columns.
            var pilist = cellInfo.Item.GetType().GetPropertyInfo(BindingPath + global::Resources.StringTable.Text289());

            if (pilist != null)
            {
                try
                {
                    var list = pilist.GetValue(cellInfo.Item) as System.Collections.IList;
                    if (list != null)
                    {
                        var text = value.ToString().Trim();
                        // For list-backed cells, blank or whitespace text clears the property
                        // instead of searching the list.
                        if(text.Equals(string.Empty))
                        {
                            pi.SetValue(cellInfo.Item, null);
                            return;
                        }

                        foreach (var item in list)
                        {
                            // The first list entry whose trimmed display name equals the trimmed
                            // text is assigned; without a match, control falls through to the
                            // direct assignment below.
                            if(GetMethodName(item).Trim().Equals(text))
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
                    // Direct assignment succeeds only when value already fits the property type;
                    // otherwise the catch converts the text.
                    pi.SetValue(cellInfo.Item, value);
                }
                catch
                {
                    try
                    {
                        // The target type comes from the current value's runtime type, else the
                        // underlying type of a Nullable, else the declared type, so an int?
                        // property is parsed as int.
                        var type = pi.GetValue(cellInfo.Item)?.GetType() ?? Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;

                        var text = value.ToString();
                        if (text == global::Resources.StringTable.Text9())
                        {
                            pi.SetValue(cellInfo.Item, null, null);
                        }
                        else if (type.Equals(typeof(double)))
                        {
                            double v = 0;
                            // A string-table replacement is applied before the invariant-culture
                            // parse with NumberStyles.Any; text that fails to parse leaves the
                            // property unchanged.
                            if (double.TryParse(text.Replace(global::Resources.StringTable.Text291(), global::Resources.StringTable.Text4()), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out v))
                            {
                                pi.SetValue(cellInfo.Item, v);
                            }
                        }
                        else if (type.Equals(typeof(int)))
                        {
                            double v = 0;
                            if (double.TryParse(text.Replace(global::Resources.StringTable.Text291(), global::Resources.StringTable.Text4()), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out v))
                            {
                                // Integers are parsed as double and truncated toward zero, so 12.6
                                // becomes 12 and -2.7 becomes -2.
                                pi.SetValue(cellInfo.Item, (int)v);
                            }
                        }
                        else if (type.Equals(typeof(char)))
                        {
                            // Empty text throws here and is swallowed, leaving the property
                            // unchanged.
                            pi.SetValue(cellInfo.Item, text[0]);
                        }
                        else if (type.Equals(typeof(bool)))
                        {
                            text = text.ToLower();
                            // The text is lowercased and compared with two string-table values;
                            // anything else leaves the bool unchanged. Types not handled above are
                            // also left unchanged.
                            if (text == global::Resources.StringTable.Text192())
                            {
                                pi.SetValue(cellInfo.Item, true);
                            }
                            else if (text == global::Resources.StringTable.Text193())
                            {
                                pi.SetValue(cellInfo.Item, false);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Display text of a list item: the string result of a public method named by the string
        /// table, called with no arguments, or else a string-table property. Null when neither
        /// exists or the result isn't a string.
        /// </summary>
        public string GetMethodName(object obj)
        {
            var property = global::Resources.StringTable.Text290();
            var method = global::Resources.StringTable.Text292();
            var piMethod = obj.GetType().GetMethod(method);
            if (piMethod != null)
                return piMethod.Invoke(obj, new object[] { }) as string;

            var piProperty = obj.GetType().GetPropertyInfo(property);
            if (piProperty != null)
                return piProperty.GetValue(obj, null) as string;

            return null;
        }

        private void DataGridTable_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5) { this.RefreshDataGrid(this); }

            // Delete clears the selection only when no modifier is held and the key did not come
            // from a text box, so deleting characters inside an editor is not intercepted.
            if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.None && !(e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase)) { this.CtrlV(); }

            // The exact comparison admits Ctrl alone; Ctrl+Shift or Ctrl+Alt combinations are
            // ignored.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
                {
                    var cell = GetDataGridCell(this.CurrentCell);
                    // While the current cell is editing, Ctrl+V is left to the editor rather than
                    // pasted as a table.
                    if (cell != null && cell.IsEditing) return;

                    if (e.Key == Key.V) { this.CopyTable(); }
                }
            }
        }
        #endregion

        #endregion
    }
}

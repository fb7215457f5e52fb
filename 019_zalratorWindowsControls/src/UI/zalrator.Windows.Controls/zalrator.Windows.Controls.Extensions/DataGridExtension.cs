/*
 * Adds spreadsheet-like editing to a WPF DataGrid. Delete clears the selected cells, Ctrl+V tiles
 * a clipboard table over the selection, typing on a template cell either toggles checkboxes across
 * the selection or starts editing, and committing an edit while several cells are selected copies
 * the edited value to all of them. Every write finds a property on the row item through the first
 * segment of the column's ClipboardContentBinding path. A write can go through a plural list
 * property matched by Name, or it can be a direct assignment with string parsing as the fallback.
 * A ConditionalWeakTable keeps one DataGridCellChangedService per grid, so Register and Unregister
 * can attach and detach that service. PropertyExtension, StringToExtension and TypeGetExtension
 * supply the reflection lookups and the lenient parsing.
 */
using zalrator.Windows.Controls.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace zalrator.Windows.Controls.Extensions
{
    /// <summary>
    /// Extensões para <see cref="DataGrid"/>
    /// </summary>
    public static class DataGridExtension
    {
        #region CopyPaste

        /// <summary>
        /// DefaultColumn Name to Clear in <see cref="Type"/> object
        /// </summary>
        private const string DefaultName = "Name";

        #region Unregister

        /// <summary>
        /// Unregister CopyPaste events
        /// </summary>
        public static void UnregisterLoadedCopyPasteEvents(this DataGrid dataGrid)
        {
            // Removing a delegate that was never added is a no-op for C# events, so this is safe
            // to call on a grid that was never registered.
            dataGrid.PreviewKeyDown -= DataGrid_PreviewKeyDown;
            dataGrid.PreviewTextInput -= DataGrid_PreviewTextInput;
            // The service is disposed to detach its grid handlers, and the entry is removed so
            // that a later Register can Add the grid again. ConditionalWeakTable.Add throws when
            // the key is already present.
            if (CellChangedServices.TryGetValue(dataGrid, out var service))
            {
                service.Dispose();
                CellChangedServices.Remove(dataGrid);
            }
        }

        /// <summary>
        /// The multi-cell edit service started for each DataGrid by <see cref="RegisterLoadedCopyPasteEvents"/>
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DataGrid, DataGridCellChangedService> CellChangedServices =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DataGrid, DataGridCellChangedService>();
        #endregion
        #region Event

        /// <summary>
        /// Register CopyPaste events
        /// </summary>
        public static void RegisterLoadedCopyPasteEvents(this DataGrid dataGrid)
        {
            // Unregistering first keeps repeated calls from stacking handlers, and it keeps the
            // Add below from hitting an existing key.
            dataGrid.UnregisterLoadedCopyPasteEvents();
            dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            dataGrid.PreviewTextInput += DataGrid_PreviewTextInput;
            CellChangedServices.Add(dataGrid, new DataGridCellChangedService(dataGrid));
        }

        /// <summary>
        /// Add Copy Paste Events
        /// </summary>
        public static void AddCopyPasteEvents(this DataGrid dataGrid)
        {
            // No prior removal is done and the service is not recorded in the table, so calling
            // this twice attaches the handlers twice, and Unregister cannot dispose this service.
            dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            dataGrid.PreviewTextInput += DataGrid_PreviewTextInput;
            // The service stays reachable through the handlers it attaches to the grid's events.
            new DataGridCellChangedService(dataGrid);
        }

        private static void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                // Delete is ignored when it comes from a text box, so deleting characters while
                // editing text still works.
                if (e.Key == Key.Delete && !(e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase))
                {
                    ClearSelectedDataGrid(dataGrid);
                }

                // The Control modifier must be the only one held, so Ctrl+Shift+V does not paste.
                if (Keyboard.Modifiers == ModifierKeys.Control && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl && e.Key == Key.V)
                {
                    PasteSelectedDataGrid(dataGrid);
                }
            }
        }

        private static void DataGrid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text)) return;

            if (e.Source is DataGrid dataGrid)
            {
                // Reacts only when the text input reaches the cell itself, not an editing element
                // inside it.
                if (e.OriginalSource is DataGridCell dataGridCell)
                {
                    if (CanEditCell(dataGridCell))
                    {
                        // Uses the first CheckBox found in the cell's visual tree. A bool state is
                        // flipped, and a null (indeterminate) state stays null.
                        if (TryGetVisualChild(dataGridCell, out CheckBox checkBox))
                        {
                            checkBox.IsChecked = checkBox.IsChecked is bool b ? !b : default(bool?);

                            // Copies the new state to every selected cell that is editable and
                            // holds a checkbox. A cell whose content is not generated resolves to
                            // null and is rejected by CanEditCell.
                            foreach (var cellInfo in dataGrid.SelectedCells)
                            {
                                var cell = GetDataGridCell(cellInfo);
                                if (CanEditCell(cell) && TryGetVisualChild(cell, out CheckBox cellCheckBox))
                                {
                                    cellCheckBox.IsChecked = checkBox.IsChecked;
                                }
                            }
                        }
                        else
                        {
                            // For other template cells, the grid enters edit mode, and the first
                            // TextBox found gets focus with its text selected.
                            if (dataGrid.BeginEdit())
                            {
                                if (TryGetVisualChild(dataGridCell, out TextBox textBox))
                                {
                                    textBox?.Focus();
                                    textBox?.SelectAll();
                                }
                            }
                        }
                    }
                }
            }
        }


        private static bool CanEditCell(DataGridCell cell)
        {
            if (cell is null)
                return false;

            // Only template columns qualify; every other column type returns false.
            if (!(cell.Column is DataGridTemplateColumn))
                return false;

            return !cell.IsEditing && !cell.IsReadOnly;
        }

        private static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            if (cellInfo.Column.GetCellContent(cellInfo.Item) is FrameworkElement frameworkElement)
            {
                // The content's Parent is taken as the cell. GetCellContent returns null for a row
                // that is not generated, and then this method returns null.
                return (DataGridCell)frameworkElement.Parent;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search in pre-order: each child is tested before its own descendants, and
        /// only then its later siblings, so the shallowest-first match on the left side wins.
        /// </summary>
        private static bool TryGetVisualChild<T>(Visual parent, out T value) where T : Visual
        {
            value = default(T);

            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);


            for (int i = 0; i < childrenCount; i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(parent, i);

                value = child as T;

                if (value != null) return true;

                if (TryGetVisualChild(child, out value)) return true;
            }

            return false;
        }

        #endregion


        #region CopyPaste Methods

        private static void PasteSelectedDataGrid(this DataGrid dataGrid)
        {
            List<List<DataGridCellInfo>> cellInfoRows = new List<List<DataGridCellInfo>>();

            if (!dataGrid.SelectedCells.Any())
                return;
            object lastCell = dataGrid.SelectedCells.First().Item;

            var rows = new List<DataGridCellInfo>();
            cellInfoRows.Add(rows);

            // Splits the selection into rows each time the item changes. For example, cells A1,
            // A2, B1, B2 become [[A1, A2], [B1, B2]]. Cells of one item that are not next to each
            // other would form separate rows.
            foreach (DataGridCellInfo cell in dataGrid.SelectedCells)
            {
                if (!lastCell.Equals(cell.Item))
                {
                    rows = new List<DataGridCellInfo>();
                    cellInfoRows.Add(rows);
                }
                rows.Add(cell);
                lastCell = cell.Item;
            }

            var table = ClipboardUtil.GetTable();

            // countColumn starts at 1 so its divisor is never zero. With an empty clipboard table,
            // countRow is 0, and i % 0 throws inside the per-cell try, so nothing is pasted.
            int countRow = table.Count;
            int countColumn = 1;
            for (int i = 0; i < countRow; i++)
            {
                countColumn = Math.Max(table[i].Count, countColumn);
            }

            for (int i = 0; i < cellInfoRows.Count; i++)
            {
                var cls = cellInfoRows[i];
                for (int j = 0; j < cls.Count; j++)
                {
                    var cell = cls[j];
                    try
                    {
                        // Tiles the clipboard over the selection by modulo. A 1x1 clipboard fills
                        // every selected cell, and 2 clipboard rows pasted into 4 selected rows
                        // repeat as rows 0, 1, 0, 1. A clipboard row shorter than the widest one
                        // throws an index error for the missing column, and that cell is skipped.
                        var value = table[i % countRow][j % countColumn];
                        SetDataGridCellInfoObject(cell, value);
                    }
                    catch { }
                }
            }
            dataGrid.RefreshDataGrid();
        }
        private static void ClearSelectedDataGrid(this DataGrid dataGrid)
        {
            try
            {
                // Each cell is cleared on its own, and ClearDataGridCellInfoObject swallows its
                // own errors.
                foreach (var cell in dataGrid.SelectedCells)
                {
                    ClearDataGridCellInfoObject(cell);
                }
                dataGrid.RefreshDataGrid();
            }
            catch { }
        }

        /// <summary>
        /// Refresh DataGrid and keep Current/SelectedCell
        /// </summary>
        public static void RefreshDataGrid(this DataGrid grid)
        {
            try
            {
                // The current cell is captured before the view refresh so that the selection and
                // current cell can be restored afterwards.
                var currentCell = grid.CurrentCell;
                CollectionViewSource.GetDefaultView(grid.Items).Refresh();
                grid.SelectedCells.Add(currentCell);
                grid.CurrentCell = new DataGridCellInfo(currentCell.Item, currentCell.Column);
            }
            catch { }
        }

        private static object GetDataGridCellInfoObject(DataGridCellInfo cellInfo)
        {
            // Casts to Binding without a check; the caller in the service checks the type first.
            // Only the first path segment is read, so the path "Owner.Name" returns the Owner
            // object itself.
            var path = ((Binding)cellInfo.Column.ClipboardContentBinding).Path.Path;
            var property = cellInfo.Item.GetType().TryGetProperty(path.Split('.').First());

            if (property != null)
            {
                return property.GetValue(cellInfo.Item);
            }

            return null;
        }

        private static void ClearDataGridCellInfoObject(DataGridCellInfo cellInfo)
        {
            try
            {
                SetDataGridCellInfoObject(cellInfo, null);
            }
            catch { }
        }

        private static void SetDataGridCellInfoObject(DataGridCellInfo cellInfo, object value)
        {
            var columnDataGrid = cellInfo.Column;

            if (columnDataGrid.IsReadOnly)
                return;

            var sourceItem = cellInfo.Item;

            var typeSourceItem = sourceItem.GetType();

            // Columns whose clipboard binding is not a Binding are left untouched.
            if (!(columnDataGrid.ClipboardContentBinding is Binding binding))
                return;
            var path = binding.Path.Path;
            var paths = path.Split('.');
            var first = paths.First();
            var propertyInfo = typeSourceItem.TryGetProperty(first);
            // Looks for a plural sibling of the bound property. For the path "Color.Name", the
            // first segment is "Color" and the list property is "Colors", which is used to look up
            // the pasted text by Name.
            var propertyInfos = typeSourceItem.TryGetProperty(first + "s");

            // A match in the list takes precedence; otherwise the value is assigned directly.
            if (TryUpdateSourceItemValues(sourceItem, propertyInfos, propertyInfo, value))
                return;

            TryUpdateSourceItemValue(sourceItem, propertyInfo, value);
        }

        private static bool TryUpdateSourceItemValues(object sourceItem, PropertyInfo propertyInfos, PropertyInfo propertyInfo, object value)
        {
            if (propertyInfos is null) return false;
            if (propertyInfo is null) return false;

            try
            {
                if (propertyInfos.GetValue(sourceItem) is System.Collections.IList list)
                {
                    // A null value throws here, and the catch returns false. So clearing with null
                    // falls through to the direct assignment instead.
                    var name = value.ToString().Trim();

                    // Blank or whitespace-only text clears the reference to null.
                    if (name.Equals(string.Empty))
                    {
                        propertyInfo.SetValue(sourceItem, null);
                        return true;
                    }

                    foreach (var item in list)
                    {
                        // Compares each item's trimmed Name exactly and case-sensitively, and the
                        // first match wins. An item without a string Name makes Trim throw, which
                        // ends the search with false.
                        if (GetMethodOrProperty(item, DefaultName).Trim().Equals(name))
                        {
                            propertyInfo.SetValue(sourceItem, item);
                            return true;
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        private static bool TryUpdateSourceItemValue(object sourceItem, PropertyInfo propertyInfo, object value)
        {
            if (propertyInfo is null)
                return false;

            try
            {
                // The runtime type of the current value is preferred over the declared type. For
                // example, a property declared as object that holds an enum is treated as that
                // enum.
                Type propertyInfoType = propertyInfo.GetValue(sourceItem)?.GetType() ?? propertyInfo.PropertyType;

                // Command and Action properties are never overwritten by paste or clear.
                if (typeof(ICommand).IsAssignableFrom(propertyInfoType))
                    return false; // skip Command
                if (typeof(Action).IsAssignableFrom(propertyInfoType))
                    return false; // skip Action

                // For null or empty input, a Color keeps its value, and an enum takes whatever
                // ToEnum gives for an empty string, which may be null.
                if (string.IsNullOrEmpty(value?.ToString()))
                {
                    // default value for not update
                    if (typeof(Color).IsAssignableFrom(propertyInfoType)) return false;

                    if (propertyInfoType.IsEnum)
                    {
                        string.Empty.ToEnum(propertyInfoType, out value);
                    }
                }
                // This is a direct assignment. A type mismatch, such as the string "12" into an
                // int, throws and moves to the parsing branch below.
                propertyInfo.SetValue(sourceItem, value);
            }
            catch
            {
                try
                {
                    // Nullable types are unwrapped, so an int? is parsed as int.
                    Type propertyInfoType = propertyInfo.GetValue(sourceItem)?.GetType() ?? Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                    // A null value throws here, and the inner catch swallows it, so the property
                    // is left as it was.
                    var str = value.ToString();

                    if (str == string.Empty)
                    {
                        // default value to clear
                        propertyInfo.SetValue(sourceItem, null, null);
                    }
                    else if (typeof(Enum).IsAssignableFrom(propertyInfoType))
                    {
                        // Accepts a member name, a numeric string naming a member, or a localized
                        // display name, as long as the result is visible.
                        if (str.ToEnum(propertyInfoType, out object o))
                            propertyInfo.SetValue(sourceItem, o);
                    }
                    else if (propertyInfoType.Equals(typeof(Color)))
                    {
                        if (str.TryMediaColor(out Color c))
                            propertyInfo.SetValue(sourceItem, c);
                    }
                    else if (propertyInfoType.Equals(typeof(float)))
                    {
                        // Every numeric type is parsed as a double and then cast. For example,
                        // "3,7" becomes 3.7, and the int branch stores 3 because the cast
                        // truncates.
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (float)v);
                    }
                    else if (propertyInfoType.Equals(typeof(double)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (double)v);
                    }
                    else if (propertyInfoType.Equals(typeof(short)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (short)v);
                    }
                    else if (propertyInfoType.Equals(typeof(ushort)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (ushort)v);
                    }
                    else if (propertyInfoType.Equals(typeof(int)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (int)v);
                    }
                    else if (propertyInfoType.Equals(typeof(uint)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (uint)v);
                    }
                    else if (propertyInfoType.Equals(typeof(long)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (long)v);
                    }
                    else if (propertyInfoType.Equals(typeof(ulong)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (ulong)v);
                    }
                    else if (propertyInfoType.Equals(typeof(sbyte)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (sbyte)v);
                    }
                    else if (propertyInfoType.Equals(typeof(byte)))
                    {
                        if (str.ToDouble(out double v))
                            propertyInfo.SetValue(sourceItem, (byte)v);
                    }
                    else if (propertyInfoType.Equals(typeof(char)))
                    {
                        // Takes the first character: "abc" stores 'a'.
                        propertyInfo.SetValue(sourceItem, str[0]);
                    }
                    else if (propertyInfoType.Equals(typeof(bool)))
                    {
                        // First tries "True" or "false"; otherwise a number decides: "2" gives
                        // true, while "0" and "-1" give false.
                        if (str.ToBool(out bool b))
                            propertyInfo.SetValue(sourceItem, b);
                        else
                        {
                            if (str.ToDouble(out double v))
                                propertyInfo.SetValue(sourceItem, v > 0d);
                        }
                    }
                }
                catch { }
            }
            // Every path returns false, even after a successful write; the caller does not use the
            // result.
            return false;
        }
        #endregion


        #region GetMethodOrProperty

        /// <summary>
        /// Get Method or Property by string
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="property">Property</param>
        public static string GetMethodOrProperty(object obj, string property = DefaultName)
        {
            // Returns null when the member is missing or its value is not a string.
            return PropertyExtension.GetValue(obj, property) as string;
        }
        #endregion

        #region DataGridCellChangedService

        /// <summary>
        /// Event to update the selected cells when a cell has changed.
        /// </summary>
        /// <example>
        /// <code language="Cs">
        /// public void Register(DataGrid dataGrid)
        /// {
        ///     new DataGridCellChangedService(dataGrid);
        /// }
        /// </code>
        /// </example>
        public class DataGridCellChangedService : IDisposable
        {
            /// <summary>
            /// Dispose must detach from the same grid the constructor subscribed to, so the grid is
            /// kept here.
            /// </summary>
            DataGrid dataGrid;
            /// <summary>
            /// Constructor for <see cref="DataGridCellChangedService"/>
            /// </summary>
            /// <param name="dataGrid"></param>
            public DataGridCellChangedService(DataGrid dataGrid)
            {
                this.dataGrid = dataGrid;
                dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;
                dataGrid.CellEditEnding += DataGrid_CellEditEnding;
            }
            /// <summary>
            /// Dispose for <see cref="DataGridCellChangedService"/>
            /// </summary>
            public void Dispose()
            {
                dataGrid.CurrentCellChanged -= DataGrid_CurrentCellChanged;
                dataGrid.CellEditEnding -= DataGrid_CellEditEnding;
            }
            private bool Changed { get; set; }
            private DataGridCellInfo DataGridCellChanged { get; set; }
            private List<DataGridCellInfo> DataGridCellSelected { get; set; }
            private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
            {
                // Cancelled edits are not propagated.
                if (e.EditAction != DataGridEditAction.Commit)
                    return;
                var dataGrid = sender as DataGrid;

                DataGridCellChanged = new DataGridCellInfo(e.Row.Item, e.Column);
                // The selection is captured at commit time. Propagation is armed only when more
                // than one cell is selected, so single-cell edits are not copied.
                DataGridCellSelected = dataGrid.SelectedCells.ToList();
                Changed = DataGridCellSelected.Count > 1;
            }

            /// <summary>
            /// CellEditEnding is raised before the edit is written back, so the value is read here,
            /// once the current cell moves, to get the committed value.
            /// </summary>
            private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
            {
                var dataGrid = sender as DataGrid;
                if (!Changed)
                    return;
                // The flag is reset first, so each commit propagates only once.
                Changed = false;
                if (!(DataGridCellChanged.Column?.ClipboardContentBinding is Binding))
                    return;
                // Reads the first-path-segment value of the edited cell and writes it into every
                // captured cell, the edited one included. For example, if the edited cell holds 5,
                // each writable selected column gets 5, with string parsing as the fallback when
                // the types differ.
                var valuer = DataGridExtension.GetDataGridCellInfoObject(DataGridCellChanged);
                foreach (var cellInfoSelected in DataGridCellSelected)
                {
                    DataGridExtension.SetDataGridCellInfoObject(cellInfoSelected, valuer);
                }
                dataGrid.RefreshDataGrid();
            }

        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Property extension get/set value by string.
    /// </summary>
    public class PropertyExtension
    {
        /// <summary>
        /// Get value Method or Property by string
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="property">Property</param>
        public static object GetValue(object obj, string property)
        {
            // Tries the accessor method named get_ plus the property name first, then falls back
            // to a property lookup.
            var getProperty = $"get_{property}";
            var methodInfo = obj.GetType().TryGetMethod(getProperty);
            if (methodInfo != null)
            {
                return methodInfo.Invoke(obj, new object[] { });
            }
            var propertyInfo = obj.GetType().TryGetProperty(property);
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(obj, null);
            }
            return null;
        }

        /// <summary>
        /// Get Type from Method or Property by string
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="property">Property</param>
        public static Type GetType(object obj, string property)
        {
            var getProperty = $"get_{property}";
            var methodInfo = obj.GetType().TryGetMethod(getProperty);
            if (methodInfo != null)
            {
                return methodInfo.ReturnType;
            }
            var propertyInfo = obj.GetType().TryGetProperty(property);
            if (propertyInfo != null)
            {
                return propertyInfo.PropertyType;
            }
            return null;
        }

        /// <summary>
        /// Get value by Type Method or Property by string
        /// </summary>
        /// <typeparam name="T">Value Type</typeparam>
        /// <param name="obj">Object</param>
        /// <param name="property">Property</param>
        public static T GetValue<T>(object obj, string property)
        {
            try
            {
                var value = GetValue(obj, property);
                // A null value maps to default(T), for example 0 for int.
                if (value == null)
                    return default(T);
                // Convert.ChangeType needs IConvertible, and it fails on strings such as "abc"
                // into int. Failures are caught and return default(T).
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch { }
            return default(T);
        }

        /// <summary>
        /// Set value Method or Property by string
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="property">Property</param>
        /// <param name="value">Value to Set</param>
        public static void SetValue(object obj, string property, object value)
        {
            // Every failure in the lookup or in the invoke is swallowed.
            try
            {
                var setProperty = $"set_{property}";
                var methodInfo = obj.GetType().TryGetMethod(setProperty);
                if (methodInfo != null)
                {
                    methodInfo.Invoke(obj, new object[] { value });
                }
                var propertyInfo = obj.GetType().TryGetProperty(property);
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(obj, value);
                }
            }
            catch { }
        }
    }
    /// <summary>
    /// Lenient parsing helpers: each Try-style method returns false instead of throwing.
    /// </summary>
    internal static class StringToExtension
    {

        internal static bool ToEnum(this string value, Type type, out object result)
        {
            result = null;
            try
            {
                // An empty string maps to the first visible localized enum value, and the method
                // returns false if there is none.
                if (string.IsNullOrEmpty(value))
                {
                    result = type.GetTypeLocalization().GetVisibleValues().FirstOrDefault()?.Value;
                    return result is null ? false : true;
                }
            }
            catch { }

            try
            {
                // Case-insensitive parse by member name or by number. A numeric string with no
                // matching member gives a null name and falls through to the display-name match.
                var val = Enum.Parse(type, value, true);
                var name = Enum.GetName(type, val);

                result = val;

                // The parsed member must also be visible. result keeps the parsed value even when
                // the method ends up returning false.
                if (name != null && type.GetTypeLocalization()[result].IsVisible)
                    return true;
            }
            catch { }

            try
            {
                var values = type.GetTypeLocalization().GetVisibleValues();
                foreach (var localizedValue in values)
                {
                    // Case-insensitive match on the localized display name, checked against
                    // visible values only.
                    if (localizedValue.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        result = (Enum)localizedValue.Value;
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        internal static bool ToBool(this string value, out bool result)
        {
            result = false;
            try
            {
                // bool.Parse accepts "True" or "false" in any case, with surrounding whitespace.
                // Other text, or null, throws and gives false.
                result = bool.Parse(value);
                return true;
            }
            catch { }

            return false;
        }

        internal static bool ToDouble(this string value, out double result)
        {
            result = 0;
            try
            {
                result = Parse(value);
                return true;
            }
            catch { }
            return false;
        }

        internal static double ToDouble(this string value)
        {
            try
            {
                return Parse(value);
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Commas become dots, then the text is parsed with the invariant culture. "1,5" gives 1.5,
        /// but "1.234,5" becomes "1.234.5" and fails.
        /// </summary>
        static double Parse(string value) => double.Parse(OnlyNumber(value), System.Globalization.CultureInfo.InvariantCulture);
        // Alterar a virgula para ponto
        static string OnlyNumber(string str) => str.Replace(',', '.').Trim();
    }

    internal static class TypeGetExtension
    {
        public static PropertyInfo TryGetProperty(this Type type, string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            try
            {
                // GetProperty throws AmbiguousMatchException when several properties share the
                // name, for example when a derived type hides one with new. The fallback then
                // takes the first one by name.
                return type.GetProperty(name);
            }
            catch (Exception) { }
            return type.GetProperties().FirstOrDefault(e => e.Name == name);
        }

        public static MethodInfo TryGetMethod(this Type type, string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            try
            {
                // Overloaded methods with the same name make GetMethod ambiguous, and the fallback
                // returns the first method whose name matches.
                return type.GetMethod(name);
            }
            catch (Exception) { }
            return type.GetMethods().FirstOrDefault(e => e.Name == name);
        }
    }
}

/*
 * Attached properties that copy a DataGrid's cell selection into a bound IList and its current
 * cell's row item into a bound object. Setting SelectedItems on a DataGrid unbinds any binder
 * stored earlier on that grid, creates a SelectedItemsBinder that rebuilds the list on every
 * SelectedCellsChanged, and then recreates the SelectedItemBinder. That binder writes the current
 * cell's item into SelectedItem on each CurrentCellChanged. Binders are stored in private attached
 * properties, so each element holds at most one of each kind and a later change can find and
 * detach it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;

namespace zalrator.WireInConduit.Revit.Views.Utils
{
    public class BindableDataGridCell
    {
        private const string SelectedItemsBinderPropertyName = "SelectedItemsBinder";
        private const string SelectedItemsPropertyName = "SelectedItems";
        private const string SelectedItemBinderPropertyName = "SelectedItemBinder";
        private const string SelectedItemPropertyName = "SelectedItem";

        #region SelectedItems

        /// <summary>
        /// Holds the active binder for one element, so the next SelectedItems change can detach the
        /// old binder before attaching a new one.
        /// </summary>
        private static readonly DependencyProperty SelectedItemsBinderProperty
            = DependencyProperty.RegisterAttached(SelectedItemsBinderPropertyName,
                                                    typeof(SelectedItemsBinder),
                                                    typeof(BindableDataGridCell));

        /// <summary>
        /// The stored value is read as an IList by the change callback; a value that is only
        /// IEnumerable reaches the binder as null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty
            = DependencyProperty.RegisterAttached(SelectedItemsPropertyName,
                                                  typeof(IList),
                                                  typeof(BindableDataGridCell),
                                                  new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

        static SelectedItemsBinder GetSelectedItemsBinder(DependencyObject obj)
        {
            return (SelectedItemsBinder)obj.GetValue(SelectedItemsBinderProperty);
        }

        static void SetSelectedItemsBinder(DependencyObject obj, SelectedItemsBinder value)
        {
            obj.SetValue(SelectedItemsBinderProperty, value);
        }

        public static void SetSelectedItems(Selector elementName, IEnumerable value)
        {
            elementName.SetValue(SelectedItemsProperty, value);
        }

        public static IEnumerable GetSelectedItems(Selector elementName)
        {
            return (IEnumerable)elementName.GetValue(SelectedItemsProperty);
        }

        /// <summary>
        /// Unbinding first stops the grid from still feeding a list that is no longer bound. On a
        /// Selector that is not a DataGrid, the old binder is unbound and no new one is created.
        /// The call at the end is the only place the SelectedItem binder gets created.
        /// </summary>
        static void OnSelectedItemsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var binder = GetSelectedItemsBinder(obj);

            binder?.UnBind();

            if (obj is DataGrid dataGrid)
            {
                SetSelectedItemsBinder(obj,
                                       new SelectedItemsBinder(dataGrid,
                                                               e.NewValue as IList));
                GetSelectedItemsBinder(obj).Bind();
            }
            OnSelectedItemChanged(obj, e);
        }

        public class SelectedItemsBinder
        {
            readonly DataGrid _DataGrid;
            readonly IList _collection;

            /// <summary>
            /// Single mode is switched to Extended so several cells can be picked, and any unit
            /// other than Cell becomes Cell, because the binder reads SelectedCells. The list is
            /// emptied so it starts in step with a grid that has nothing selected yet.
            /// </summary>
            public SelectedItemsBinder(DataGrid DataGrid, IList collection)
            {
                this._DataGrid = DataGrid;
                this._collection = collection;
                if (this._DataGrid.SelectionMode == DataGridSelectionMode.Single)
                    this._DataGrid.SelectionMode = DataGridSelectionMode.Extended;
                if (this._DataGrid.SelectionUnit != DataGridSelectionUnit.Cell)
                    this._DataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
                collection?.Clear();
            }

            public void Bind()
            {
                this._DataGrid.SelectedCellsChanged += DataGrid_SelectedCellsChanged;
            }

            public void UnBind()
            {
                if (_DataGrid != null)
                {
                    _DataGrid.SelectionChanged -= DataGrid_SelectionChanged;
                    _DataGrid.SelectedCellsChanged -= DataGrid_SelectedCellsChanged;
                }

                if (_collection != null && _collection is INotifyCollectionChanged inpc)
                    inpc.CollectionChanged -= Collection_CollectionChanged;
            }

            void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    _DataGrid.UnselectAllCells();
                }

                var selectedButNotInItemsSource = _DataGrid.SelectedCells.Select(g => g.Item).Distinct();
                var column = _DataGrid.Columns.FirstOrDefault();

                foreach (var item in (e.NewItems ?? new object[] { }))
                {
                    if (!selectedButNotInItemsSource.Contains(item))
                        _DataGrid.SelectedCells.Add(new DataGridCellInfo(item, column));
                }

                foreach (var item in (e.OldItems ?? new object[] { }))
                {
                    foreach (var cell in _DataGrid.SelectedCells.Where(j => j.Item.Equals(item)))
                        _DataGrid.SelectedCells.Remove(cell);
                }
            }

            void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                foreach (var item in e.AddedItems ?? new object[] { })
                {
                    if (!_collection.Contains(item))
                        _collection.Add(item);
                }

                foreach (var item in e.RemovedItems ?? new object[] { })
                {
                    _collection.Remove(item);
                }
            }

            void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
            {
                // SelectedCells has one entry per cell, so Distinct reduces them to row items:
                // cells (A,col1), (A,col2), (B,col1) give [A, B].
                var selectedItems = ((DataGrid)sender).SelectedCells.Select(c => c.Item).Distinct();

                // The list is rebuilt from scratch on every change rather than applying
                // e.AddedCells/RemovedCells, so it always matches the grid's whole selection in
                // SelectedCells order.
                _collection.Clear();

                foreach (var item in selectedItems)
                {
                    if (!_collection.Contains(item))
                        _collection.Add(item);
                    else
                        _collection.Remove(item);
                }
            }
        }

        #endregion SelectedItems

        #region SelectedItem

        /// <summary>
        /// Per-element storage for the SelectedItemBinder, used the same way as the SelectedItems
        /// binder slot.
        /// </summary>
        private static readonly DependencyProperty SelectedItemBinderProperty
            = DependencyProperty.RegisterAttached(SelectedItemBinderPropertyName,
                                                  typeof(SelectedItemBinder),
                                                  typeof(BindableDataGridCell));

        /// <summary>
        /// BindsTwoWayByDefault lets a XAML binding push the grid's current item back to its source
        /// without Mode=TwoWay. There is no change callback, so setting this from the source does
        /// not move the grid's current cell.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty
            = DependencyProperty.RegisterAttached(SelectedItemPropertyName,
                                                  typeof(object),
                                                  typeof(BindableDataGridCell),
                                                  new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static SelectedItemBinder GetSelectedItemBinder(DependencyObject obj)
        {
            return (SelectedItemBinder)obj.GetValue(SelectedItemBinderProperty);
        }

        static void SetSelectedItemBinder(DependencyObject obj, SelectedItemBinder value)
        {
            obj.SetValue(SelectedItemBinderProperty, value);
        }

        public static void SetSelectedItem(Selector element, object value)
        {
            element.SetValue(SelectedItemProperty, value);
        }

        public static object GetSelectedItem(Selector element)
        {
            return element.GetValue(SelectedItemProperty);
        }

        static void OnSelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var binder = GetSelectedItemBinder(obj);

            binder?.UnBind();

            if (obj is DataGrid dataGrid)
            {
                SetSelectedItemBinder(obj,
                                       new SelectedItemBinder(dataGrid, SelectedItemProperty));
                GetSelectedItemBinder(obj).Bind();
            }
        }

        public class SelectedItemBinder
        {
            readonly DataGrid dataGrid;
            readonly DependencyProperty selectedItemProperty;

            public SelectedItemBinder(DataGrid dataGrid, DependencyProperty selectedItemProperty)
            {
                this.dataGrid = dataGrid;
                this.selectedItemProperty = selectedItemProperty;
            }

            /// <summary>
            /// UnBind first keeps repeated Bind calls from subscribing the handler twice. The loop
            /// with break sets SelectedItem to the first row item, or leaves it unchanged when the
            /// grid has no items.
            /// </summary>
            public void Bind()
            {
                this.UnBind();
                this.dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;

                foreach (var item in dataGrid.Items)
                {
                    SelectedItem(item);
                    break;
                }
            }

            public void UnBind()
            {
                this.dataGrid.CurrentCellChanged -= DataGrid_CurrentCellChanged;
            }

            private void SelectedItem(object value)
            {
                this.dataGrid.SetValue(this.selectedItemProperty, value);
            }

            /// <summary>
            /// Writes the new current cell's row item through SetValue, which with the two-way
            /// default also updates the bound source.
            /// </summary>
            void DataGrid_CurrentCellChanged(object sender, EventArgs e)
            {
                var grid = (DataGrid)sender;
                this.SelectedItem(grid.CurrentCell.Item);
            }
        }

        #endregion SelectedItem
    }
}

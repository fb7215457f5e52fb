/*
 * Default IDataGridInterface that turns a plain DataGrid into a two-column name/value grid.
 * Initialize sets selection and editing options, registers copy/paste handling, hooks Loaded and
 * adds the Name and Value template columns. Loaded then sizes the columns and installs a row style
 * with a tooltip binding. Dispose unregisters copy/paste handling, unhooks Loaded and removes the
 * two columns, finding them by their clipboard binding paths. Headers are read when Initialize
 * runs and the tooltip path when Loaded runs, so later changes affect only grids set up or loaded
 * afterwards.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using zalrator.Windows.Controls.Extensions;

namespace zalrator.Windows.Controls.Interfaces
{
    /// <summary>
    /// PropertyGridInterface
    /// </summary>
    public class PropertyGridInterface : IDataGridInterface
    {
        /// <summary>
        /// BindingToolTipName
        /// </summary>
        public string BindingToolTipName { get; set; } = "ToolTip";

        /// <summary>
        /// HeaderName
        /// </summary>
        public string HeaderName { get; set; } = "Name";

        /// <summary>
        /// HeaderValue
        /// </summary>
        public string HeaderValue { get; set; } = "Value";

        /// <summary>
        /// Initialize
        /// </summary>
        public virtual void Initialize(DataGrid dataGrid)
        {
            dataGrid.SelectionMode = DataGridSelectionMode.Extended;
            dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;

            dataGrid.CanUserAddRows = false;
            dataGrid.CanUserReorderColumns = true;
            dataGrid.CanUserResizeColumns = true;
            dataGrid.CanUserSortColumns = false;
            dataGrid.CanUserResizeRows = false;

            dataGrid.AutoGenerateColumns = false;

            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            dataGrid.ColumnHeaderHeight = 24;
            dataGrid.RowHeight = 24;

            dataGrid.RegisterLoadedCopyPasteEvents();

            // Removing before adding keeps a single Loaded handler from this instance when
            // Initialize runs more than once on the same grid.
            dataGrid.Loaded -= DataGrid_Loaded;
            dataGrid.Loaded += DataGrid_Loaded;

            // Each call appends another Name and Value column pair.
            AddResourcesAndColumns(dataGrid);
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            var m_Columns = dataGrid.Columns.AsParallel();
            foreach (var column in m_Columns)
            {
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            // The row style is rebuilt on every load. Basing it on the implicit DataGridRow style
            // found in resources keeps that style's setters while adding the tooltip setter.
            dataGrid.RowStyle = new Style(typeof(DataGridRow));

            if (dataGrid.TryFindResource(typeof(DataGridRow)) is Style ogStyle)
            {
                dataGrid.RowStyle.BasedOn = ogStyle;
            }

            dataGrid.RowStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding(BindingToolTipName)));
        }

        private void AddResourcesAndColumns(DataGrid dataGrid)
        {
            // The templates, selectors and converter come from the library's
            // PropertyGrid.Controls.xaml, which is merged only when NameDataTemplate cannot
            // already be found in scope.
            if(dataGrid.TryFindResource("NameDataTemplate") is null)
            {
                dataGrid.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = ResourcesHelper.GetAbsoluteUri(@"Controls/PropertyGrid.Controls.xaml"),
                });
            }

            // This column's ClipboardContentBinding path "Name", like "Value" below, is what
            // Dispose uses to find these columns, so the paths must stay in step.
            var nameColumn = new DataGridTemplateColumn()
            {
                Header = HeaderName,
                IsReadOnly = true,
                CellTemplate = dataGrid.TryFindResource("NameDataTemplate") as DataTemplate,
                ClipboardContentBinding = new Binding("Name"),
            };

            dataGrid.Columns.Add(nameColumn);

            var valueColumn = new DataGridTemplateColumn()
            {
                Header = HeaderValue,
                CellTemplateSelector = dataGrid.TryFindResource("CellTemplateSelector") as DataTemplateSelector,
                CellEditingTemplateSelector = dataGrid.TryFindResource("CellEditingTemplateSelector") as DataTemplateSelector,
                ClipboardContentBinding = new Binding("Value")
                {
                    Converter = dataGrid.TryFindResource("PropertyToValueConverter") as IValueConverter,
                    ConverterParameter = "Name",
                }
            };

            dataGrid.Columns.Add(valueColumn);

            // Star width 1 on each column splits the width evenly, so two columns take half each.
            var m_Columns = dataGrid.Columns.AsParallel();
            foreach (var column in m_Columns)
            {
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose(DataGrid datagrid)
        {
            datagrid.UnregisterLoadedCopyPasteEvents();
            datagrid.Loaded -= DataGrid_Loaded;

            // the Name and Value columns added by Initialize
            var columns = datagrid.Columns.OfType<DataGridTemplateColumn>()
                .Where(column => column.ClipboardContentBinding is Binding binding && (binding.Path?.Path == "Name" || binding.Path?.Path == "Value"))
                .ToList();
            // Columns are collected into a list first because removing while enumerating Columns
            // would change the collection mid-iteration.
            foreach (var column in columns)
                datagrid.Columns.Remove(column);
        }

        /// <summary>
        /// Instance
        /// </summary>
        public static IDataGridInterface Instance { get; private set; } = new PropertyGridInterface();
    }
}

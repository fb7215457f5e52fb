using Resources;
using zalrator.Revit.UI;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for UtilDataGridView.xaml
    /// </summary>
    public partial class UtilDataGridView : Window
    {
        #region DeleteEvent
        /// <summary>
        /// The list event and the single-item event fire together for the same action, so a
        /// subscriber should handle only the form it needs.
        /// </summary>
        public event Action<IList> RemoveItems;
        public event Action<object> RemoveItem;

        public event Action<IList> MouseDoubleClickItems;
        public event Action<object> MouseDoubleClickItem;

        #endregion

        /// <summary>
        /// SelectedItem
        /// </summary>
        public object SelectedItem => ItemsGrid.SelectedItem;

        /// <summary>
        /// UtilDataGridView
        /// </summary>
        /// <param name="title"></param>
        /// <param name="data"></param>
        public UtilDataGridView(string title, IEnumerable data = null)
        {
            InitializeComponent();
            InitializeWindowSettings();
            Icon = StringTable.Text262().GetBitmapSource();
            this.Title = title;
            // The data is set as the window's DataContext rather than directly as the grid's
            // items.
            DataContext = data;
            InitializeDataGridViewStyle(ItemsGrid);
        }

        /// <summary>
        /// InitializeDataGridView
        /// </summary>
        private void InitializeDataGridViewStyle(DataGrid dataGrid)
        {
            InitializeDataGridViewSettings(dataGrid);
            InitializeDataGridViewCommands(dataGrid);
            InitializeDataGridViewEvents(dataGrid);
        }

        /// <summary>
        /// InitializeDataGridView Style
        /// </summary>
        private void InitializeDataGridViewSettings(DataGrid dataGrid)
        {
            // Built-in adding and deleting of rows are off, so the grid never changes which items
            // the collection holds; delete requests reach the caller only through the events.
            dataGrid.CanUserAddRows = false;
            dataGrid.AutoGenerateColumns = true;
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            dataGrid.RowHeight = 24;
            dataGrid.CanUserDeleteRows = false;
            // Grid lines and alternating rows use the same grey, at 30% and 10% opacity.
            SolidColorBrush borderColorBrush = new SolidColorBrush();
            borderColorBrush.Color = Color.FromRgb(211, 211, 211);
            borderColorBrush.Opacity = 0.3;
            dataGrid.HorizontalGridLinesBrush = borderColorBrush;
            dataGrid.VerticalGridLinesBrush = borderColorBrush;
            SolidColorBrush backgroundBrush = new SolidColorBrush();
            backgroundBrush.Color = Color.FromRgb(211, 211, 211);
            backgroundBrush.Opacity = 0.1;
            dataGrid.AlternatingRowBackground = backgroundBrush;
        }

        /// <summary>
        /// InitializeDataGridView Commands
        /// </summary>
        private void InitializeDataGridViewCommands(DataGrid dataGrid)
        {
            //Delete Rows
            CommandManager.AddPreviewCanExecuteHandler(dataGrid, (object sender, CanExecuteRoutedEventArgs e) =>
            {
                // This preview handler runs before the grid's own logic each time the delete
                // command's can-execute state is checked, such as when the Delete key is pressed.
                // It does not set Handled, so the grid still answers the query.
                var _dataGrid = sender as DataGrid;
                if (e.Command == DataGrid.DeleteCommand)
                {
                    RemoveItems?.Invoke(_dataGrid.SelectedItems);
                    RemoveItem?.Invoke(_dataGrid.SelectedItem);
                }
            });
        }

        private void InitializeDataGridViewEvents(DataGrid dataGrid)
        {
            //Double Click Rows
            var rowStyle = dataGrid.RowStyle;
            // Reuses an existing row style so its setters are kept, and creates one only when none
            // is set.
            if(rowStyle == null)
            {
                rowStyle = new Style(typeof(DataGridRow));
                dataGrid.RowStyle = rowStyle;
            }
            // The handler passes the grid's current selection, not the row object from the event.
            rowStyle.Setters.Add(new EventSetter(DataGridRow.MouseDoubleClickEvent, new MouseButtonEventHandler((s, e) =>
            {
                MouseDoubleClickItems?.Invoke(dataGrid.SelectedItems);
                MouseDoubleClickItem?.Invoke(dataGrid.SelectedItem);
            })));
        }

        private void InitializeWindowSettings()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;            

            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The host application's main window becomes the owner, so this window stays above it.
            new System.Windows.Interop.WindowInteropHelper(this).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;

            // KeyEvent to Close
            this.PreviewKeyDown += (s, e) =>
            {
                // Escape closes the window; any exception from Close is ignored.
                if(e.Key == Key.Escape)
                {
                    try { Close(); }
                    catch { }
                }
            };

            // SizeToContent still respects these bounds, so a large data set gets a window of at
            // most 1200 by 800.
            this.MinWidth = 300;
            this.MinHeight = 200;

            this.MaxWidth = 1200;
            this.MaxHeight = 800;
        }
    }
}

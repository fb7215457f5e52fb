using zalrator.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class UtilDataGridView
    {
        /// <summary>
        /// The list and single-item events of each pair fire together. The single form receives
        /// SelectedItem, which is null when nothing is selected.
        /// </summary>
        public event Action<IList>? RemoveItems;
        public event Action<object?>? RemoveItem;
        public event Action<IList>? MouseDoubleClickItems;
        public event Action<object?>? MouseDoubleClickItem;
        public object? SelectedItem => DataGrid.SelectedItem;
        public UtilDataGridView(string title, IEnumerable? data = null)
        {
            InitializeComponent();

            this.InitializeWindow();

            this.Icon = "https://app.example/img/icon.ico".GetBitmapSource();
            this.Title = title;
            // Columns are generated from the properties of whatever items data holds.
            this.DataContext = data;

            this.InitializeDataGrid(DataGrid);
        }

        private void InitializeDataGrid(DataGrid dataGrid)
        {
            SetDataGridColor(dataGrid);

            dataGrid.CanUserAddRows = false;
            dataGrid.AutoGenerateColumns = true;
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            dataGrid.RowHeight = 24;
            // Row deletion is turned off, so the Delete key does not remove rows. Removal is left
            // to the RemoveItems and RemoveItem subscribers.
            dataGrid.CanUserDeleteRows = false;

            // The removal events are raised whenever the grid asks whether DeleteCommand can
            // execute. The handler never sets CanExecute.
            CommandManager.AddPreviewCanExecuteHandler(dataGrid, (s, e) =>
            {
                var grid = (DataGrid)s;
                if (e.Command == DataGrid.DeleteCommand)
                {
                    RemoveItems?.Invoke(grid.SelectedItems);
                    RemoveItem?.Invoke(grid.SelectedItem);
                }
            });

            var rowStyle = dataGrid.RowStyle;
            // An existing RowStyle is reused when present, so that only the double-click setter is
            // added to it.
            if (rowStyle == null) dataGrid.RowStyle = rowStyle = new Style(typeof(DataGridRow));
            rowStyle.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent, new MouseButtonEventHandler((s, e) =>
            {
                MouseDoubleClickItems?.Invoke(dataGrid.SelectedItems);
                MouseDoubleClickItem?.Invoke(dataGrid.SelectedItem);
            })));
        }
        /// <summary>
        /// Uses light gray (211,211,211) for both brushes: 0.3 opacity for the grid lines and 0.1
        /// for the alternating row background.
        /// </summary>
        private void SetDataGridColor(DataGrid dataGrid)
        {
            var brush = new SolidColorBrush()
            {
                Color = Color.FromRgb(211, 211, 211),
                Opacity = 0.3,
            };

            dataGrid.HorizontalGridLinesBrush = brush;
            dataGrid.VerticalGridLinesBrush = brush;

            var brushb = new SolidColorBrush()
            {
                Color = Color.FromRgb(211, 211, 211),
                Opacity = 0.1,
            };
            dataGrid.AlternatingRowBackground = brushb;
        }

        /// <summary>
        /// The window sizes itself to the grid, clamped between 300x200 and 1200x800. Pressing
        /// Escape closes it.
        /// </summary>
        private void InitializeWindow()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            new WindowInteropHelper(this).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;

            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    try
                    {
                        Close();
                    }
                    catch { }
                }
            };

            this.MinWidth = 300;
            this.MinHeight = 200;
            this.MaxWidth = 1200;
            this.MaxHeight = 800;
        }
    }
}

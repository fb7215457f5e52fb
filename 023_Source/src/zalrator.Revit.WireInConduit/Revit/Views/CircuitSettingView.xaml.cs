/*
 * A modal list window whose grid binds to the given collection and is filtered live by a search
 * box. InitializeFilter attaches a predicate to the collection's default view, and each keystroke
 * stores the text and refreshes that view, so FilterItem re-runs for every item. The window also
 * handles keys: Escape closes it, and F4 toggles column lengths and three named column groups in
 * the grid. OK and Cancel end the dialog with a true or false result.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for CircuitSettingView.xaml
    /// </summary>
    public partial class CircuitSettingView : Window
    {
        /// <summary>
        /// The current search text, read by FilterItem on every refresh; it stays null until the
        /// search box first changes.
        /// </summary>
        private string FilterText { get; set; }
        /// <summary>
        /// The default view of DataContext, shared with the grid's binding, so filtering it changes
        /// what the grid shows.
        /// </summary>
        private ICollectionView CollectionView { get; set; }

        public CircuitSettingView(IEnumerable dataContext, string title = "")
        {
            // DataContext is set before InitializeComponent, and the filter and grid setup run
            // after it, because they use SearchBox and DataGrid, which only exist once it has run.
            this.DataContext = dataContext;
            this.Title = title;
            InitializeComponent();
            OnInitialized();
            OnInitializedEvents();
            AppIcon();
            InitializeFilter();
            SetDataGridSetting();
        }

        private void InitializeFilter()
        {
            this.SearchBox.TextChanged += SearchBox_TextChanged;
            // If there is no view or it rejects a filter, the exception is swallowed and the list
            // stays unfiltered; Refresh in the text handler is null-guarded for this.
            try
            {
                CollectionView = CollectionViewSource.GetDefaultView(this.DataContext);
                CollectionView.Filter = null;
                CollectionView.Filter = FilterItem;
            }
            catch
            {
            }
        }

        private bool FilterItem(object item)
        {
            // Null text, or text equal to that string-table entry, lets every item through.
            if (FilterText == null || FilterText == global::Resources.StringTable.Text9())
            {
                return true;
            }
            // Case-insensitive substring test on the item's ToString: the text "ab" matches an
            // item that shows as "CAB-1", while "xy" does not.
            return item.ToString().IndexOf(FilterText, StringComparison.OrdinalIgnoreCase) != -1;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = ((TextBox)sender).Text;
            FilterText = text;
            CollectionView?.Refresh();
        }

        public void SetDataGridSetting()
        {
            this.DataGrid.EnableBidingBackGround();
            // Subscribed on the window, not on the grid, so F4 is caught wherever focus is inside
            // the window.
            this.PreviewKeyDown += DataGrid_PreviewKeyDown;
        }

        private void OnInitialized()
        {
            this.DataGrid.MinHeight = 600;
            this.Width = 1200;
            this.Height = 800;

            this.MinWidth = 600;
            this.MinHeight = 400;

            this.InitializeWindow(true);
            // Escape closes the window without setting DialogResult.
            this.PreviewKeyDown += Window_PreviewKeyDown;
            this.Closing += View_Closing;
        }
        private void View_Closing(object sender, CancelEventArgs e)
        {
        }

        private void OnInitializedEvents()
        {
            this.OkButton.Click += ButtonOk_Click;
            this.CancelButton.Click += ButtonNo_Click;
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch
            {
                this.Close();
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws if the window was not opened with ShowDialog, in which case the catch
                // just closes it.
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }
        #region Icon

        public void AppIcon()
        {
            // When App.Icon returns null, the window keeps its default icon.
            var source = App.Icon();
            if (source is null)
                return;
            this.Icon = source;
        }
        #endregion

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F4)
            {
                // F4 toggles the column length display, then toggles the visibility of three
                // column groups named by string-table entries, giving each group its own
                // background colour values.
                this.DataGrid.SetDisplayColumnLengthToggle();
                this.DataGrid.SetDisplayColumnVisibilityToggle(global::Resources.StringTable.Text250());
                this.DataGrid.SetDisplayColumnBackground(global::Resources.StringTable.Text250(), 0, 255, 0, 0.05);
                this.DataGrid.SetDisplayColumnVisibilityToggle(global::Resources.StringTable.Text251());
                this.DataGrid.SetDisplayColumnBackground(global::Resources.StringTable.Text251(), 0, 128, 0, 0.05);
                this.DataGrid.SetDisplayColumnVisibilityToggle(global::Resources.StringTable.Text252());
                this.DataGrid.SetDisplayColumnBackground(global::Resources.StringTable.Text252(), 0, 0, 255, 0.05);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}

/*
 * A modal grid window that binds to the given collection with sortable columns and plain rows,
 * closes on Escape, and ends with a true or false dialog result from OK or Cancel.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for DataWireSelectView.xaml
    /// </summary>
    public partial class DataWireSelectView : Window
    {
        public DataWireSelectView(IEnumerable dataContext, string title = "")
        {
            // The data context is set before InitializeComponent so the grid binds to it as it is
            // built; SetDataGridColor runs last because it needs the grid to exist.
            this.DataContext = dataContext;
            this.Title = title;
            InitializeComponent();
            OnInitialized();
            OnInitializedEvents();
            AppIcon();
            SetDataGridColor();
        }

        public void SetDataGridColor()
        {
            // Users may sort by column headers, and a null alternating background leaves every row
            // with the same background.
            this.DataGrid.CanUserSortColumns = true;
            this.DataGrid.AlternatingRowBackground = null;
        }

        private void OnInitialized()
        {
            this.Width = 1200;
            this.Height = 600;

            this.MinWidth = 600;
            this.MinHeight = 300;

            this.InitializeWindow(true);
            // Escape closes the window without a dialog result.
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
                // Setting DialogResult throws unless the window was shown with ShowDialog; the
                // catch falls back to a plain Close.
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
            // Keeps the default window icon when App.Icon returns null.
            var source = App.Icon();
            if (source is null)
                return;
            this.Icon = source;
        }
        #endregion


        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}

/*
 * A dialog window for cable settings that binds to the given data context, defaults its title from
 * the string table and closes with a true or false dialog result from OK or Cancel.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class CableSettingView : Window
    {
        public CableSettingView(object dataContext = null, string title = null)
        {
            // A null or empty title falls back to the string-table text.
            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }
            else
            {
                this.Title = global::Resources.StringTable.Text247();
            }
            // DataContext is set before InitializeComponent, so bindings created there resolve
            // against it at once.
            this.DataContext = dataContext;
            InitializeComponent();
            OnInitialized();
        }
        private void OnInitialized()
        {
            this.Width = 1200;
            this.Height = 600;

            this.MinWidth = 600;
            this.MinHeight = 300;

            this.AppIcon();
            this.InitializeCloseEvents();
            this.InitializeWindow(true);

            this.OkButton.Click += OkButton_Click;
            this.CancelButton.Click += CancelButton_Click;
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws when DialogResult is set on a window not shown with ShowDialog; the catch
            // then just closes the window.
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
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
    }
}

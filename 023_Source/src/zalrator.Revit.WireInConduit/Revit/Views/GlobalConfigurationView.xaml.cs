/*
 * A modal settings window for the given data context. It opens at a fixed width and a minimum
 * height, is capped at the primary screen's height, closes on Escape and ends with a true or false
 * dialog result from OK or Cancel.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for GlobalConfigurationView.xaml
    /// </summary>
    public partial class GlobalConfigurationView : Window
    {
        public GlobalConfigurationView(object dataContext, string title = "")
        {
            var type = typeof(global::zalrator.Windows.Controls.PropertyGrid);
            var name = type.Name;
            // DataContext is assigned before InitializeComponent so bindings in the markup find it
            // at creation.
            this.DataContext = dataContext;
            this.Title = title;
            InitializeComponent();
            OnInitialized();
            OnInitializedEvents();
            AppIcon();
        }
        private void OnInitialized()
        {
            // Width and minimum width are equal, so the window cannot be made narrower than it
            // opens; the same holds for height.
            this.Width = 560;
            this.MinWidth = 560;
            
            this.Height = 460;
            this.MinHeight = 460;

            // Caps the height at the primary screen's height, so the window never grows taller
            // than that screen.
            this.MaxHeight = SystemParameters.PrimaryScreenHeight;

            this.InitializeWindow(true);
            // Escape closes the window without setting DialogResult.
            this.PreviewKeyDown += GlobalConfigurationView_PreviewKeyDown;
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
                // Throws when the window was not opened with ShowDialog; the catch then closes the
                // window instead.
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
            // A null icon from App.Icon leaves the default icon in place.
            var source = App.Icon();
            if (source is null)
                return;
            this.Icon = source;
        }
        #endregion


        private void GlobalConfigurationView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}

/*
 * Modal WPF message window with a title, wrapped text and an optional link. The constructor loads
 * the XAML, sets the width bounds and default window settings, the icon from the file service and
 * the text. OK opens the stored uri through UriService and then closes the window, reporting
 * DialogResult true where possible. Escape closes it without opening anything.
 */
using zalrator.Revit.Api.Services;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zalrator.Revit.Api.UI
{
    /// <summary>
    /// Interaction logic for UserDialogBox.xaml
    /// </summary>
    public partial class UserDialogBox : Window
    {
        private readonly IFileService fileService;
        private string Uri { get; set; }

        public UserDialogBox(IFileService fileService, string title, string text, string uri = "")
        {
            this.fileService = fileService;
            Setup(title, text, uri);
        }

        private void Setup(string title = "", string text = "", string uri = "")
        {
            InitializeComponent();
            InitializeSize();
            AppIcon();

            this.Uri = uri;
            this.Title = title;
            // An empty text hides the label so no blank line takes space.
            if (text == "")
            {
                this.label.Visibility = Visibility.Collapsed;
            }
            this.label.Text = text;
            this.label.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
        }

        private void InitializeSize()
        {
            // Width stays between 150 and 360 pixels, and long text wraps within it.
            this.MinWidth = 150;
            this.MaxWidth = 360;

            this.SetWindowDefault();

            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler((s, e) =>
            {
                if (e.Key == Key.Escape)
                    this.Close();
            });
            this.Closing += Window_Closing;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            new UriService().Open(Uri);

            try
            {
                // Setting DialogResult throws when the window was not opened with ShowDialog, so
                // the catch closes it instead.
                DialogResult = true;
            }
            catch
            {
                Close();
            }
        }

        public void AppIcon()
        {
            // The icon is optional; with no file service or no image, the default window icon
            // stays.
            var imageSource = this.fileService?.Icon();
            if (imageSource != null)
            {
                this.Icon = imageSource;
            }
        }
    }
}

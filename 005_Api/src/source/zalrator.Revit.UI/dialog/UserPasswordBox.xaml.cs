using zalrator.Revit.Api.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using wpfExtension = zalrator.Revit.Api.UI.WindowExtension;

namespace zalrator.Revit.Api.UI
{
    /// <summary>
    /// Lógica interna para UserPasswordBox.xaml
    /// </summary>
    public partial class UserPasswordBox : Window
    {
        private readonly IFileService fileService;

        /// <summary>
        /// Get Uri to AppIcon
        /// </summary>
        private string uri { get; set; }

        /// <summary>
        /// Initializes Dialog
        /// <para>Title and Question</para>
        /// </summary>
        /// <param name="fileService">FileService</param>
        /// <param name="title">Title Dialog</param>
        /// <param name="question">Question Dialog</param>
        /// <param name="uri">Uri to AppIcon</param>
        public UserPasswordBox(IFileService fileService, string title, string question, string uri = "https://app.example")
        {
            this.fileService = fileService;
            // Setup runs InitializeComponent before touching label or Title, which only exist
            // afterwards.
            Setup(title, question, uri);
        }

        /// <summary>
        /// Setup
        /// </summary>
        /// <param name="title">Title Dialog</param>
        /// <param name="question">Question Dialog</param>
        /// <param name="uri">Uri to AppIcon</param>
        private void Setup(string title = "", string question = "", string uri = "https://app.example")
        {
            this.InitializeComponent();
            this.InitializeSize();

            this.AppIcon();

            this.uri = uri;
            this.Title = title;
            this.label.Text = question;
            this.label.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
        }

        /// <summary>
        /// Setup Size
        /// </summary>
        private void InitializeSize()
        {
            // Centred, no taskbar entry, fixed size and sized to content. MaxWidth stops a long
            // question from widening the dialog, so it wraps instead.
            wpfExtension.SetWindowDefault(this);

            this.MaxWidth = 360;
        }

        /// <summary>
        /// Click Button Ok
        /// </summary>
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult throws InvalidOperationException when the window was not
                // opened with ShowDialog; Close covers that case.
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// Click Button Site
        /// </summary>
        private void btnDialogSite_Click(object sender, RoutedEventArgs e)
        {
            new UriService().Open(uri);
        }

        /// <summary>
        /// SelectAll on ContentRendered
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after rendering, so the password box can take focus and any prefilled text is
            // selected.
            passwordBox.SelectAll();
            passwordBox.Focus();
        }

        /// <summary>
        /// Setup AppIcon on Revit UI.
        /// </summary>
        public void AppIcon()
        {
            // fileService may be null or return no icon; the window then keeps its default icon.
            BitmapSource icon = this.fileService?.Icon();
            if (icon != null)
            {
                this.Icon = icon;
            }
        }

        /// <summary>
        /// Get passwordBox.Password
        /// </summary>
        public string Text => this.passwordBox.Password;
    }

    internal static class WindowExtension
    {
        public static void SetWindowDefault(Window window)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowInTaskbar = false;
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;

            AutodeskExtension.SetAutodeskOwner(window);
        }
    }
}

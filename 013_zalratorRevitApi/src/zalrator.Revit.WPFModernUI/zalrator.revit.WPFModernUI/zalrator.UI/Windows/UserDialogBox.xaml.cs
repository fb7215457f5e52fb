using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Contracts;
using zalrator.Revit.Api.Services;

namespace zalrator.Revit.Api.UI
{
    /// <summary>
    /// Interaction logic for UserDialogBox.xaml
    /// </summary>
    public partial class UserDialogBox : Window
    {
        /// <summary>
        /// Gets or sets the URI opened by the OK button.
        /// </summary>
        private string UriButton { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDialogBox" /> class.
        /// </summary>
        /// <param name="fileService">The file service.</param>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="uri">The URI.</param>
        public UserDialogBox(zalrator.Revit.Api.Services.IFileService fileService, string title, string text, string uri = "")
        {
            InitializeComponentExtension(title, text, uri);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDialogBox" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="uri">The URI.</param>
        public UserDialogBox(string title, string text, string uri = "")
        {
            InitializeComponentExtension(title, text, uri);
        }

        /// <summary>
        /// Initializes the component extension.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="uri">The URI.</param>
        private void InitializeComponentExtension(string title = "", string text = "", string uri = "")
        {
            // Must run first, because the XAML elements used below are null until the component is
            // initialised.
            this.InitializeComponent();
            this.SetWindowSettings();
            this.AppIcon();
            this.UriButton = uri;
            this.Title = title;

            // Only the empty string hides the block; null text leaves it visible and blank.
            if (text == "")
            {
                MessageTextBlock.Visibility = Visibility.Collapsed;
            }

            // Absolute URI text is also used as an image source for IconImage. Either way, the
            // text itself is still shown unless a download is pending.
            if (Uri.TryCreate(text, UriKind.Absolute, out var uriText))
            {
                var bitmap = new BitmapImage(uriText);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // While downloading, the icon stays hidden until DownloadCompleted. Meanwhile
                // SizeChanged keeps the window centred as it grows. Both handlers are attached
                // only in this case.
                if (bitmap.IsDownloading)
                {
                    text = "Downloading: ";
                    IconImage.Visibility = Visibility.Collapsed;
                    bitmap.DownloadCompleted += Bitmap_DownloadCompleted;
                    this.SizeChanged += UserDialogBox_SizeChanged;
                }
                IconImage.Source = bitmap;
            }

            MessageTextBlock.Text = text;
            MessageTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            if (!StyleUtils.SetStyle(this))
                this.Background = System.Windows.Media.Brushes.WhiteSmoke;
        }


        /// <summary>
        /// Sets the window settings.
        /// </summary>
        private void SetWindowSettings()
        {
            // Width limits bound the SizeToContent sizing applied by ApplyDefaults, so content is
            // laid out between 260 and 360.
            this.MinWidth = 260;
            this.MaxWidth = 360;
            WindowLayout.ApplyDefaults(this);
            this.Closing += UserDialogBox_Closing;
            this.CloseButton.Click += CloseButton_Click;
        }

        /// <summary>
        /// Handles the Closing event of the UserDialogBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void UserDialogBox_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Catches the button ok_ click.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CatchButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The URI is opened before the dialog closes.
            new zalrator.Revit.Api.Services.UriService().Open(this.UriButton);
            try
            {
                // DialogResult throws InvalidOperationException when the window was opened with
                // Show rather than ShowDialog. The catch then closes it instead.
                this.DialogResult = true;
            }
            catch (Exception)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Handles the Click event of the close button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Apps the icon.
        /// </summary>
        public void AppIcon()
        {

            // A null icon leaves the window's default icon in place.
            var icon = new AppIconLoader().GetIcon();

            if (icon != null)
                this.Icon = icon;
        }

        /// <summary>
        /// Bitmaps the download completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Bitmap_DownloadCompleted(object sender, EventArgs eventArgs)
        {
            IconImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles the SizeChanged event of the UserDialogBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void UserDialogBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Moves by half the size change so the centre stays fixed, e.g. height 200 to 300
            // moves Top up by 50.
            this.Top = this.Top + (e.PreviousSize.Height - e.NewSize.Height) / 2;
            this.Left = this.Left + (e.PreviousSize.Width - e.NewSize.Width) / 2;
        }
    }
}

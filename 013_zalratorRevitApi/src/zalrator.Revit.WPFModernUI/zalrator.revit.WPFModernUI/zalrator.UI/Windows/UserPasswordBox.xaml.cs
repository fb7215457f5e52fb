using System;
using System.Windows;
using System.Windows.Controls;
using Contracts;
using zalrator.Revit.Api.Services;

namespace zalrator.Revit.Api.UI
{
    /// <summary>
    /// Interaction logic for UserPasswordBox.xaml
    /// </summary>
    public partial class UserPasswordBox : Window
    {
        /// <summary>
        /// Gets or sets the URI opened by the help button.
        /// </summary>
        private string UriButton { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPasswordBox"/> class.
        /// </summary>
        /// <param name="fileService">The file service.</param>
        /// <param name="title">The title.</param>
        /// <param name="question">The question.</param>
        /// <param name="uri">The URI.</param>
        public UserPasswordBox(zalrator.Revit.Api.Services.IFileService fileService, string title, string question, string uri= "https://vendor.example")
        {
            InitializeComponentExtension(title, question, uri);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPasswordBox" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="question">The question.</param>
        /// <param name="uri">The URI.</param>
        public UserPasswordBox(string title, string question, string uri= "https://vendor.example")
        {
            InitializeComponentExtension(title, question, uri);
        }

        /// <summary>
        /// Initializes the component extension.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="question">The question.</param>
        /// <param name="uri">The URI.</param>
        private void InitializeComponentExtension(string title = "", string question = "", string uri = "https://vendor.example")
        {
            // Must run first, because the XAML elements used below are null until the component is
            // initialised.
            this.InitializeComponent();
            this.SetWindowSettings();
            this.AppIcon();
            this.UriButton = uri;
            this.Title = title;
            this.QuestionTextBlock.Text = question;
            this.QuestionTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            // Fallback background when no style assembly applied one.
            if (!StyleUtils.SetStyle(this))
                this.Background = System.Windows.Media.Brushes.WhiteSmoke;
        }

        /// <summary>
        /// Sets the window settings.
        /// </summary>
        private void SetWindowSettings()
        {
            // No minimum width is set here; content sizing is only capped at 360.
            WindowLayout.ApplyDefaults(this);
            this.MaxWidth = 360;
        }

        /// <summary>
        /// Catches the button ok_ click.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CatchButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult throws when the window was opened with Show rather than
                // ShowDialog; closing is the fallback.
                this.DialogResult = true;
            }
            catch (Exception)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Handles the Click event of the help button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CatchButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help URI and leaves the dialog open.
            new zalrator.Revit.Api.Services.UriService().Open(this.UriButton);
        }

        /// <summary>
        /// Handles the ContentRendered event of the UserPasswordBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void UserPasswordBox_ContentRendered(object sender, EventArgs e)
        {
            // Runs after the first render, when focus can be taken. Selecting everything first
            // means typing replaces any existing content.
            this.PasswordInput.SelectAll();
            this.PasswordInput.Focus();
        }

        /// <summary>
        /// Apps the icon.
        /// </summary>
        public void AppIcon()
        {

            var icon = new AppIconLoader().GetIcon();

            // A null icon leaves the window's default icon in place.
            if (icon != null)
                this.Icon = icon;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get { return this.PasswordInput.Password; } }
    }
}

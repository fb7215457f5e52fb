/*
 * Shows a dialog with a color combo box bound to a WireViewModel and pushes the chosen color onto
 * the selected element ids through an ExternalElementColorStatic. Construction loads the XAML,
 * applies the shared window settings, hooks the Escape handler, sets the icon and fills the button
 * images, in that order. Each selection change or color button click clears the queue, reads the
 * selected item's ids and color, and raises again. Closing clears and raises once more. Callers
 * read the outcome from DialogResult and Text.
 */
using zalrator.Revit.UI;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.RibbonControl;
using zalrator.WireInConduit.Resource;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class WireComboBoxColorView : Window
    {
        /// <summary>
        /// Key from the previous PreviewKeyDown; HandleEnter compares the current key against it to
        /// detect two Escapes in a row.
        /// </summary>
        private Key pressedKey;
        public WireViewModel WireViewModel { get; set; } = new WireViewModel();
        /// <summary>
        /// Shared by RaiseColor and Window_Closing; every raise from this window starts with Clear,
        /// so only the latest selection is queued.
        /// </summary>
        public ExternalElementColorStatic externalSelectionColor = new ExternalElementColorStatic(false, true);

        public WireComboBoxColorView(string title, string question)
        {
            InitializeWindow(title, question);
        }
        /// <summary>
        /// Uses the same resource text for both the title and the question label.
        /// </summary>
        public WireComboBoxColorView() : this(App.TextResource.WiresColorTitle, App.TextResource.WiresColorTitle) { }

        private void InitializeWindow(string title = "", string question = "")
        {
            InitializeComponent();
            Extensions.WindowExtensions.InitializeWindow(this, false);
            Title = title;
            QuestionLabel.Content = question;
            // DataContext holds the instance the property had at this point, so assigning a new
            // WireViewModel later does not rebind the window.
            DataContext = WireViewModel;
            MultilineEnabled();
            AppIcon();
            InitHitory();
        }

        private void InitHitory()
        {
            // Collapses the image panel and fills the four icon buttons; only the first gets the
            // non-transparent color image.
            ImagePanel.Visibility = Visibility.Collapsed;
            IconButton1.Content = new Image { Source = ColorImage(), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            IconButton2.Content = new Image { Source = ConfigurationTransparentImage(), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            IconButton3.Content = new Image { Source = WireTransparentImage(), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            IconButton4.Content = new Image { Source = ColorTransparentImage(), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        }

        private void RaiseColor()
        {
            // Any exception from reading the selection or raising is swallowed; if it happens
            // after Clear, the queue stays empty and nothing is raised.
            try
            {
                externalSelectionColor.Clear();
                var color = WireViewModel.ElementSelected.GetColor();
                externalSelectionColor.Add(WireViewModel.ElementSelected.ElementIds, color);
                externalSelectionColor.Raise();
            }
            catch { }
        }

        #region Events

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog but throws
            // InvalidOperationException when it was opened with Show, so the catch closes it
            // directly instead.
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

        private void ColorConsoleButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectElements is static, so setting it affects every ExternalElementColorStatic,
            // not only this window's instance.
            ExternalElementColorStatic.SelectElements = true;
            RaiseColor();
        }

        private void questionTextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RaiseColor();
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            ColorComboBox.Focus();
            // Defaults to the first entry when nothing is chosen yet (SelectedIndex -1).
            if (ColorComboBox.SelectedIndex == -1)
            {
                ColorComboBox.SelectedIndex = 0;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Raises once more with an empty queue after clearing it, as the last step before the
            // window goes away.
            externalSelectionColor.Clear();
            externalSelectionColor.Raise();
        }

        private void MultilineEnabled()
        {
            PreviewKeyDown += new KeyEventHandler(HandleEnter);
        }

        private void HandleEnter(Object sender, KeyEventArgs e)
        {
            // Closes only on a second consecutive Escape: Esc, Esc closes, but Esc, A, Esc does
            // not, because A replaces pressedKey in between.
            if (e.Key == Key.Escape && pressedKey == Key.Escape)
            { this.Close(); }
            pressedKey = e.Key;
        }

        #endregion

        #region NoIcon

        // Set Transparent:
        // https://stackoverflow.com/questions/12227307/is-there-a-code-property-to-set-bitmap-as-window-icon
        public void multilineDisable()
        {
        }
        /// <summary>
        /// Builds a 1x1, 96 dpi Bgra32 bitmap whose 4-byte buffer and stride of 4 make up exactly
        /// one pixel row, and uses it as the window icon.
        /// </summary>
        public void noIcon() { Icon = BitmapSource.Create(1, 1, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, new byte[4], 4); }
        public void AppIcon()
        {
            var image = App.Icon();
            // Keeps the default window icon when App.Icon returns null.
            if (image is not null)
            {
                Icon = image;
            }
        }
        #endregion

        /// <summary>
        /// Text shown in the combo box, for callers to read after the dialog returns.
        /// </summary>
        public string Text => ColorComboBox.Text;
        private System.Windows.Media.ImageSource ConfigurationTransparentImage() => ResourceWire.ConfigurationTransparent.GetBitmapSource();
        private System.Windows.Media.ImageSource WireTransparentImage() => ResourceWire.WireTransparent.GetBitmapSource();

        private System.Windows.Media.ImageSource ColorTransparentImage() => ResourceWire.ColorTransparent.GetBitmapSource();

        private System.Windows.Media.ImageSource ColorBWImage() => ResourceWire.ColorBW.GetBitmapSource();
        private System.Windows.Media.ImageSource ConfigurationImage() => ResourceWire.Configuration.GetBitmapSource();

        private System.Windows.Media.ImageSource ColorImage() => ResourceWire.Color.GetBitmapSource();
    }
}

/*
 * A dialog whose combo box is bound to a WireViewModel and which previews colours. Each combo
 * selection change or show-button click queues the selected element's ids with its colour on
 * externalSelectionColor and raises it. Closing sends an empty, cleared request. Escape closes
 * only on two presses in a row. OK and Close set DialogResult and fall back to Close() when that
 * throws, which WPF does if the window was not opened with ShowDialog.
 */
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for WireComboBoxColorView.xaml
    /// </summary>
    public partial class WireComboBoxColorView : Window
    {
        /// <summary>
        /// Previous key seen by PreviewKeyDown, used for the double-Escape check.
        /// </summary>
        private Key LastKey;
        public WireViewModel WireViewModel { get; set; } = new WireViewModel();
        public ExternalElementColorStatic externalSelectionColor = new ExternalElementColorStatic(false, true);

        public WireComboBoxColorView(string title, string question)
        {
            Setup(title, question);
        }
        public WireComboBoxColorView()
        {
            Setup();
        }
        /// <summary>
        /// InitializeComponent must run first, because the later steps use the named controls label
        /// and the route buttons.
        /// </summary>
        private void Setup(string title = "", string question = "")
        {
            InitializeComponent();
            this.InitializeWindow(false);
            this.Title = title;
            this.label.Content = question;
            this.DataContext = WireViewModel;
            AddHandleEscapeClose();

            AppIcon();

            InitializeButtons();
        }

        private void InitializeButtons()
        {
            // The route panel is collapsed, so these four buttons get images but stay hidden
            // unless something shows the panel.
            PanelRoute.Visibility = Visibility.Collapsed;
            btnRouteShow.Content = new System.Windows.Controls.Image { Source = ImageColor, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteGreen.Content = new System.Windows.Controls.Image { Source = ImageAssign, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteRed.Content = new System.Windows.Controls.Image { Source = ImageRemove, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteClear.Content = new System.Windows.Controls.Image { Source = ImageClose, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        }

        /// <summary>
        /// Clearing first means only the current selection is queued, not a mix with earlier picks.
        /// Any exception while gathering or raising is swallowed, so the dialog stays open.
        /// </summary>
        private void Raise()
        {
            try
            {
                externalSelectionColor.Clear();
                externalSelectionColor.Add(WireViewModel.ElementSelected.ElementIds, WireViewModel.ElementSelected.GetColor());
                externalSelectionColor.Raise();
            }
            catch
            { }
        }

        #region BUTTONS

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }
        private void btnDialogClose_Click(object sender, RoutedEventArgs e)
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

        /// <summary>
        /// SelectElements is set on the type, not on this instance, before the colour request is
        /// raised.
        /// </summary>
        private void btnDialogShow_Click(object sender, RoutedEventArgs e)
        {
            ExternalElementColorStatic.SelectElements = true;
            Raise();
        }
        private void comboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Raise();
        }
        #endregion

        /// <summary>
        /// On first render the combo gets keyboard focus, and index 0 is chosen when nothing is
        /// selected yet, so a choice exists before the user acts.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            comboBox.Focus();

            if (this.comboBox.SelectedIndex == -1)
            {
                this.comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Raising an empty request on every close path, including Escape, clears the preview
        /// colouring.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            externalSelectionColor.Clear();
            externalSelectionColor.Raise();
        }

        /// <summary>
        /// Esc, Esc closes the window; Esc, A, Esc does not, because LastKey is updated after every
        /// key.
        /// </summary>
        private void AddHandleEscapeClose()
        {
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape && LastKey == Key.Escape)
                {
                    this.Close();
                }
                LastKey = e.Key;
            };
        }

        public void multilineDisable() { }
        /// <summary>
        /// Sets a 1×1 Bgra32 pixel at 96 dpi with a 4-byte stride; its zero alpha makes the icon
        /// fully transparent.
        /// </summary>
        public void noIcon()
        {
            Icon = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[] { 0, 0, 0, 0 }, 4);
        }

        /// <summary>
        /// When App.Icon returns null, the existing window icon is kept.
        /// </summary>
        public void AppIcon()
        {
            var source = App.Icon();
            if (source != null)
                Icon = source;
        }

        public string Text
        {
            get
            {
                return comboBox.Text;
            }
        }

        /// <summary>
        /// Expression-bodied getters, so each access loads a new bitmap from the UIFrameworkRes
        /// assembly's resources.
        /// </summary>
        ImageSource ImageAssign => BitmapExtension.GetBitmapSource("pack://application:,,,/UIFrameworkRes;component/resources/images/shortcut_assign.ico");
        ImageSource ImageRemove => BitmapExtension.GetBitmapSource("pack://application:,,,/UIFrameworkRes;component/resources/images/shortcut_remove.ico");
        ImageSource ImageClose => BitmapExtension.GetBitmapSource("pack://application:,,,/UIFrameworkRes;component/ribbon/images/close.ico");
        ImageSource ImageShow => BitmapExtension.GetBitmapSource("pack://application:,,,/UIFrameworkRes;component/ribbon/images/color_scheme_edit.ico");
        ImageSource ImageDisplay => BitmapExtension.GetBitmapSource("pack://application:,,,/UIFrameworkRes;component/ribbon/images/analysis_display_style_setting.ico");
        ImageSource ImageColor => global::zalrator.WireInConduit.Properties.Resources.Color.GetBitmapSource();
    }
}

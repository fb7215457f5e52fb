/*
 * A resizable window that edits wire types in a data grid. After construction the caller must call
 * SetWireViewModel, which supplies the DataContext, grid headers and title and gives the same
 * model to ExternalWireType. OK sets DialogResult and then raises ExternalWireType; Cancel and a
 * single Escape press only close.
 */
using zalrator.Revit.UI;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for WireConfigurationView.xaml
    /// </summary>
    public partial class WireConfigurationView : Window
    {
        public WireTypeViewModel WireViewModel { get; set; }
        /// <summary>
        /// ExternalWireType receives the same model instance the grid edits, so it sees the user's
        /// changes when raised.
        /// </summary>
        public void SetWireViewModel(WireTypeViewModel model)
        {
            WireViewModel = model;
            this.DataContext = WireViewModel;
            this.dataGridTable.Headers.AddRange(WireTypeModelDescription.Headers());
            this.ExternalWireType.WireTypes = WireViewModel;
            this.Title = WireTypeModelDescription.Title();
        }

        public ExternalWireType ExternalWireType = new ExternalWireType();

        public WireConfigurationView()
        {
            InitializeComponent();
            InitializeSize();
            InitializeButton();

            AppIcon();
        }
        /// <summary>
        /// Starts at 1200×600 and cannot shrink below 600×300. Unlike the combo dialog, one Escape
        /// press closes it.
        /// </summary>
        private void InitializeSize()
        {
            this.Width = 1200;
            this.Height = 600;
            this.MinWidth = 600;
            this.MinHeight = 300;
            this.InitializeWindow(true);
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    this.Close();
                }
            };
            Closing += new CancelEventHandler(Window_Closing);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void InitializeButton()
        {
            ButtonOk.Click += new RoutedEventHandler(ButtonOk_Click);
            ButtonCancel.Click += new RoutedEventHandler(ButtonCancel_Click);
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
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
        /// Raise runs after DialogResult is set, and also after the Close() fallback, so the wire
        /// types are sent on OK however the window was opened. Cancel never raises.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
            this.ExternalWireType.Raise();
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
    }
}

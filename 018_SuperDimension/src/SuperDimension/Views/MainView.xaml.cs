/*
 * Code-behind for the dimension window: a fixed-size dialog that fits its content, stays out of
 * the taskbar, opens centred and closes on Escape.
 */
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;
using zalrator.SuperDimension.Properties;
using System.Windows;
using System.Windows.Input;

namespace zalrator.SuperDimension.Views
{
    /// <summary>
    /// View
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// View
        /// </summary>
        public MainView()
        {
            InitializeComponent();
            InitializeWindow();
            this.Icon = Properties.Resources.zalrator.GetBitmapSource();
            // PreviewKeyDown catches Escape even when a child control has focus.
            this.PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) this.Close(); };
        }

        private void InitializeWindow()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Making the Revit main window the owner keeps this dialog above Revit and ties it to
            // that window.
            new System.Windows.Interop.WindowInteropHelper(this).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }
    }
}

using System.Windows;
using System.Windows.Interop;

namespace zalrator.WireInConduit.Revit.Views.Extensions
{
    /// <summary>
    /// The add-in's windows open over Revit's main window
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Set Revit's main window as owner, centered, out of the taskbar; a window that cannot resize fits its content
        /// </summary>
        public static void InitializeWindow(this Window window, bool canResize = false)
        {
            if (!canResize)
                window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ShowInTaskbar = false;
            window.ResizeMode = canResize ? ResizeMode.CanResize : ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            new WindowInteropHelper(window).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }

        /// <summary>
        /// The Escape key closes the window
        /// </summary>
        public static void InitializeCloseEvents(this Window window)
        {
            window.KeyDown += (sender, e) => { if (e.Key == System.Windows.Input.Key.Escape) window.Close(); };
        }
    }
}

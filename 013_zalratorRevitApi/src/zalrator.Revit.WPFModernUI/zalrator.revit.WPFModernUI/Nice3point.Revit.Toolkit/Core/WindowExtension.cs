using System.Windows;

namespace Contracts
{
    /// <summary>
    /// Class WindowLayout.
    /// </summary>
    internal static class WindowLayout
    {
        /// <summary>
        /// Applies the default window settings and sets the owner window.
        /// </summary>
        /// <param name="window">The window.</param>
        public static void ApplyDefaults(Window window)
        {
            // These take effect at show time, so call this before the window is displayed.
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowInTaskbar = false;
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;

            // Ties the window to the application's main window, keeping it above that window.
            WindowOwnerHelper.SetOwnerWindow(window);
        }
    }
}

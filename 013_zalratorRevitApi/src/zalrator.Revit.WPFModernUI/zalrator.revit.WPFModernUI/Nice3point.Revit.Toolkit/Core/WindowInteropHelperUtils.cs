using System.Windows;
using System.Windows.Interop;
using Autodesk.Windows;

namespace Contracts
{
    /// <summary>
    /// Class WindowOwnerHelper.
    /// </summary>
    internal static class WindowOwnerHelper
    {
        /// <summary>
        /// Revits the window.
        /// </summary>
        /// <param name="window">The window.</param>
        public static void SetOwnerWindow(Window window)
        {
            var hwnd = Autodesk.Windows.ComponentManager.ApplicationWindow;
            var helper = new WindowInteropHelper(window);
            // The application window is a Win32 handle, not a WPF Window, so the owner is set
            // through the interop helper.
            helper.Owner = hwnd;
        }

        /// <summary>
        /// Revits the window.
        /// </summary>
        /// <returns>
        /// Window.
        /// </returns>
        public static Window GetOwnerWindow()
        {
            var hwnd = ComponentManager.ApplicationWindow;
            // Returns null when the handle has no HwndSource or its root visual is not a WPF
            // Window.
            return (HwndSource.FromHwnd(hwnd)?.RootVisual as Window);
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class RevitStatusBarUtils
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SetWindowText(IntPtr hWnd, string lpString);

        /// <summary>
        /// Finds a window by class name and window name or by class name and window name as child of the parent window
        /// HWND FindWindowEx(
        /// _In_opt_  HWND hwndParent,
        /// _In_opt_  HWND hwndChildAfter,
        /// _In_opt_  LPCTSTR lpszClass,
        /// _In_opt_  LPCTSTR lpszWindow
        /// );
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// Only the first status bar child of the window is changed; when none is found the call
        /// does nothing.
        /// </summary>
        private static void SetStatusText(IntPtr mainWindow, string text)
        {
            // msctls_statusbar32 is the common-controls status bar class. The zero child handle
            // starts the search at the first child.
            IntPtr statusBar = FindWindowEx(mainWindow, IntPtr.Zero, "msctls_statusbar32", "");
            if (statusBar != IntPtr.Zero)
            {
                SetWindowText(statusBar, text);
            }
        }

        /// <summary>
        /// Overwrites whatever text Revit's main window status bar currently shows.
        /// </summary>
        public static void SetText(string text)
        {
            SetStatusText(Autodesk.Windows.ComponentManager.ApplicationWindow, text);
        }
    }
}

using System.Windows;
using System.Windows.Interop;

namespace zalrator.Revit.Api.UI
{
    static class AutodeskExtension
    {
        /// <summary>
        /// Makes the Revit main window the owner, so the dialog belongs to Revit's window.
        /// </summary>
        public static void SetAutodeskOwner(Window window)
        {
            var helper = new WindowInteropHelper(window);
            helper.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }

        /// <summary>
        /// Get The Autodesk Owner window
        /// </summary>
        /// <returns></returns>
        public static Window GetAutodeskOwner()
        {
            var handle = Autodesk.Windows.ComponentManager.ApplicationWindow;
            var source = HwndSource.FromHwnd(handle);
            // Null when the Revit window handle is not a WPF source.
            return source?.RootVisual as Window; // use the source to access its content a visual
        }

    }
}

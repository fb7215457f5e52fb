using System;
using System.Windows;
using Autodesk.Revit.UI;
using zalrator.Revit.Api.UI;

namespace Contracts
{
    /// <summary>
    /// TaskDialogUtils
    /// </summary>
    internal static class DialogDispatcher
    {
        /// <summary>
        /// Show StyleMessageBox.
        /// </summary>
        /// <param name="title">Title, null to load Revit name</param>
        /// <param name="text">Text</param>
        /// <param name="uri">Uri [Optional]</param>
        public static void ShowModalDialog(string title, string text, string uri = null)
        {
            // WPF windows must be created on the UI thread, so this runs synchronously through the
            // ribbon's dispatcher. If there is no ribbon control, nothing is shown and no error is
            // raised. The call returns only after the modal dialog closes.
            UIFramework.RevitRibbonControl.RibbonControl?.Dispatcher.Invoke(new Action(RunModal));
            void RunModal()
            {
                new UserDialogBox(title, text, uri).ShowDialog();
            }
        }

        /// <summary>
        /// Show StyleMessageBox without dialogResult.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text</param>
        /// <param name="uri">Uri [Optional]</param>
        public static void ShowModelessDialog(string title, string text, string uri = null)
        {
            // Invoke returns as soon as Show does, leaving the window open.
            UIFramework.RevitRibbonControl.RibbonControl?.Dispatcher.Invoke(new Action(RunModeless));
            void RunModeless()
            {
                new UserDialogBox(title, text, uri).Show();
            }
        }
    }
}

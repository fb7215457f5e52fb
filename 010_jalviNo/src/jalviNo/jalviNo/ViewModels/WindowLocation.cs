/*
 * Carries a window's last position to the next window recorded: closing saves Top and Left, and
 * the later window moves there once its source is initialized.
 */
using System.Windows;

namespace jalviNo.ViewModels
{

    public class WindowLocation
    {
        /// <summary>
        /// False until the first recorded window closes, so that window keeps its default position.
        /// </summary>
        bool Enable { get; set; } = false;
        double Top { get; set; }
        double Left { get; set; }
        void Move(Window window)
        {
            if (!Enable) return;
            window.Top = Top;
            window.Left = Left;
        }
        void Remember(Window window)
        {
            Top = window.Top;
            Left = window.Left;
            Enable = true;
        }
        public void Record(Window window)
        {
            window.SourceInitialized += (s, e) => Move(window);
            window.Closed += (s, e) => Remember(window);
        }

    }

}

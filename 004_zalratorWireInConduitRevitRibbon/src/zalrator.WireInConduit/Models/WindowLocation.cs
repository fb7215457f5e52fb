using System.Windows;

namespace zalrator.WireInConduit.Models
{
    /// <summary>
    /// WindowLocation: a window opens again where it was closed
    /// </summary>
    public class WindowLocation
    {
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

        /// <summary>
        /// Record the place of the window when it closes, and put it there when it opens
        /// </summary>
        public void Record(Window window)
        {
            window.SourceInitialized += (s, e) => Move(window);
            window.Closed += (s, e) => Remember(window);
        }
    }
}

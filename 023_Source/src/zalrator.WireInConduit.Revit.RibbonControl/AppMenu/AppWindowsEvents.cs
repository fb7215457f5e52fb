using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// AppWindowsEvent
    /// </summary>
    public class AppWindowsEvents
    {
        /// <summary>
        /// Do Events for WindowsEvents
        /// </summary>
        public static void DoEvents(int millis = 0)
        {
            // Pumps pending window messages so the UI repaints during long work on this thread. It
            // then sets the wait cursor, which stays until DoEventCurson resets it.
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Delay(millis);
        }
        /// <summary>
        /// Restores the default cursor
        /// </summary>
        public static void DoEventCurson()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Delay
        /// </summary>
        private static void Delay(int millis)
        {
            // Zero or negative values skip the wait. Otherwise the caller blocks for the delay;
            // the await runs on the thread pool, so it never needs the blocked caller's context to
            // resume.
            if (millis > 0)
                Task.Run(async () => await Task.Delay(millis)).GetAwaiter().GetResult();
        }
    }
}

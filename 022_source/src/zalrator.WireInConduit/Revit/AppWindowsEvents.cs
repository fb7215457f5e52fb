/*
 * Helpers for UI-thread work: DoEvents pumps pending Windows Forms messages, shows the wait cursor
 * and can block; DoEventCurson restores the default cursor.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zalrator.WireInConduit.Revit
{
    public class AppWindowsEvents
    {
        public static void DoEvents(int millis = 0)
        {
            Application.DoEvents();
            Cursor.Current = Cursors.WaitCursor;
            DoEventsWait(millis);
        }
        public static void DoEventCurson()
        {
            Cursor.Current = Cursors.Default;
        }
        private static void DoEventsWait(int millis)
        {
            // A millis of zero or less skips the wait; any positive value blocks the calling
            // thread until the delay ends.
            if (millis > 0)
                Task.Run(async () => await Task.Delay(millis)).GetAwaiter().GetResult();
        }
    }
}

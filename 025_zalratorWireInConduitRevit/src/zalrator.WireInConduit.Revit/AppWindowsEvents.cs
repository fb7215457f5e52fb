/*
 * Keeps the WinForms message loop responsive during long work. DoEvents pumps pending messages,
 * shows the wait cursor and can block for a while; DoEventCurson puts the default cursor back
 * afterwards.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit
{
    public class AppWindowsEvents
    {
        /// <summary>
        /// Release <see cref="Application.DoEvents()"/> and wait for milliseconds
        /// </summary>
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
            // Zero or negative values return at once; otherwise the calling thread blocks until
            // the delay, for example 500 ms, has passed.
            if (millis > 0)
                Task.Run(async () => { await Task.Delay(millis); }).GetAwaiter().GetResult();
        }
    }
}

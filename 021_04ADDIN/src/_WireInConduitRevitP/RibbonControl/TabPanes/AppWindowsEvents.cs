/*
 * Pumps pending Windows Forms messages under a wait cursor, then optionally blocks for a delay.
 * DoEventCurson restores the default cursor that DoEvents leaves set.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit
{
    public class AppWindowsEvents
    {
        public static void DoEvents(int millis = 0)
        {
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            DoEventsWait(millis);
        }

        public static void DoEventCurson()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        private static void DoEventsWait(int millis)
        {
            if (millis > 0)
            {
                // The delay runs on the thread pool while the caller blocks, so finishing it needs
                // no synchronization context from the calling thread.
                Task.Run(async () => { await Task.Delay(millis); }).GetAwaiter().GetResult();
            }
        }
    }
}

/*
 * Static helpers for diagnostics and user messages: clipboard access, a stopwatch, InfoCenter
 * balloons, console lines tagged with caller details, and Revit task dialogs. The stopwatch stores
 * one shared start tick count. TimeStart must be called before TimeGetSecond or TimeShow, because
 * both subtract that stored value from the current time.
 */
using Autodesk.Internal.InfoCenter;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using CircuitParameterHelpers;
using Resources;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace zalrator.WireInConduit
{
    public class Log
    {
        private static long startTicks;

        public static void Clipboard(string text)
        {
            // The clipboard is cleared before the new text is set.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetText(text);
        }

        public static string Clipboard()
        {
            return System.Windows.Clipboard.GetText();
        }

        public static void TimeStart()
        {
            startTicks = DateTime.Now.Ticks;
        }

        public static int TimeGetSecond()
        {
            // Elapsed ticks are turned into a DateTime, so Second is only the seconds component,
            // from 0 to 59. For example, 75 seconds elapsed returns 15.
            long ticks = DateTime.Now.Ticks - startTicks;
            DateTime time = new DateTime(ticks);
            return time.Second;
        }

        public static void TimeShow(string name = "")
        {
            long ticks = DateTime.Now.Ticks - startTicks;
            DateTime time = new DateTime(ticks);
            string timeString = $"{time.Minute.ToString()}" + ":" + $"{time.Second.ToString()}" + ":" + $"{time.Millisecond.ToString("000")}";
        }

        public static void ShowAbout()
        {
            // Trim('\n') removes the trailing newline, so the balloon shows name and version on
            // two lines.
            Show($"{LicenseChecker.GetAppName()}\n{LicenseChecker.GetVersion()}\n".Trim('\n'), "https://zalrator.example");
        }

        public static void Show(string text, string uri = "https://zalrator.example", bool favorite = false)
        {
            ResultItem RI = new ResultItem();
            RI.Category = "zalrator";
            RI.Title = text;
            RI.IsFavorite = favorite;
            // An invalid uri string makes the Uri constructor throw. The catch leaves RI.Uri unset
            // and the balloon is still shown.
            try
            {
                RI.Uri = new Uri(uri);
            }
            catch
            {

            }
            Autodesk.Windows.ComponentManager.InfoCenterPaletteManager.ShowBalloon(RI);
        }

        /// <summary>
        /// The compiler fills origin, filePath and lineNumber from the call site, so callers pass
        /// only the message. Only the file name part of filePath is kept, placed between
        /// StringTable separators.
        /// </summary>
        public static void WriteLine(string message,
            [CallerMemberName] string origin = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0
            )
        {
            message = message + StringTable.Text50() + System.IO.Path.GetFileName(filePath) + StringTable.Text51() + origin + StringTable.Text52() + lineNumber + StringTable.Text53();
            Console.WriteLine(message);
        }

        public static void DebugWriteLine(string message,
            [CallerMemberName] string origin = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0
            )
        {
            message = message + StringTable.Text50() + System.IO.Path.GetFileName(filePath) + StringTable.Text51() + origin + StringTable.Text52() + lineNumber + StringTable.Text53();
        }

        public static void WriteLine(Element element,
            [CallerMemberName] string origin = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0
            )
        {
            // Logs the element's Name in place of a message, using the same caller suffix as the
            // string overload.
            string message = element.Name + StringTable.Text50() + System.IO.Path.GetFileName(filePath) + StringTable.Text51() + origin + StringTable.Text52() + lineNumber + StringTable.Text53();
            Console.WriteLine(message);
        }

        public static void Error(string message)
        {
            // TitleAutoPrefix false keeps the dialog title exactly as given, with no prefix added
            // by Revit.
            new TaskDialog("Error")
            {
                MainContent = message,
                MainIcon = TaskDialogIcon.TaskDialogIconError,
                TitleAutoPrefix = false,
            }.Show();
        }

        public static void Information(string message)
        {
            new TaskDialog("Information")
            {
                MainContent = message,
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                TitleAutoPrefix = false,
            }.Show();
        }
    }
}

/*
 * Static helpers for output and user feedback: clipboard get and set, a stopwatch kept in one
 * static field, InfoCenter balloons, console lines tagged with the caller's file, member and line,
 * and Revit task dialogs. TimeStart must be called before the elapsed-time methods, which
 * otherwise measure from tick zero.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace zalrator.WireInConduit
{
    public class Log
    {
        public static void Clipboard(string text)
        {
            // The clipboard is cleared before SetText; both calls use the WPF clipboard, which
            // needs an STA thread.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetText(text);
        }

        public static string Clipboard()
        {
            return System.Windows.Clipboard.GetText();
        }

        private static long timeStart;

        public static void TimeStart()
        {
            timeStart = DateTime.Now.Ticks;
        }

        public static int TimeGetSecond()
        {
            // The elapsed ticks become a DateTime only to read its Second field, which is the
            // seconds component and wraps each minute: 75 s elapsed returns 15.
            long u_time_sent = DateTime.Now.Ticks - timeStart;
            DateTime tm = new DateTime(u_time_sent);
            return tm.Second;
        }

        public static void TimeShow(string name = "")
        {
            long u_time_sent = DateTime.Now.Ticks - timeStart;
            DateTime tm = new DateTime(u_time_sent);
            string result = "";
            result += tm.Minute.ToString();
            result += ":";
            result += tm.Second.ToString();
            result += ":";
            result += tm.Millisecond.ToString("000");
        }

        public static void ShowAbout()
        {
            string txt = "";
            txt += Api.App + "\n";
            txt += Api.Version + "\n";
            txt = txt.Trim('\n');
            // Shows the two lines joined by a newline, with the trailing newline trimmed, as a
            // balloon.
            Show(txt, "https://addin.example");
        }

        public static void Show(string text, string uri = "https://addin.example", bool favorite = false)
        {
            // The balloon is a ResultItem in the zalrator category; an invalid uri string makes
            // the Uri constructor throw, which is caught, and the balloon still shows without a
            // link.
            Autodesk.Internal.InfoCenter.ResultItem result = new Autodesk.Internal.InfoCenter.ResultItem();
            result.Category = "zalrator";
            result.Title = text;
            result.IsFavorite = favorite;

            try
            {
                result.Uri = new Uri(uri);
            }
            catch
            {
            }

            Autodesk.Windows.ComponentManager.InfoCenterPaletteManager.ShowBalloon(result);
        }
        
        /// <summary>
        /// write line on output
        /// </summary>
        public static void WriteLine(string message, [CallerMemberName] string? origin = "", [CallerFilePath] string? filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            message = $"{message} [{Path.GetFileName(filePath)} > {origin}() > Line {lineNumber}]";
            Console.WriteLine(message);
        }

        public static void DebugWriteLine(string message, [CallerMemberName] string? origin = "", [CallerFilePath] string? filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            message = $"{message} [{Path.GetFileName(filePath)} > {origin}() > Line {lineNumber}]";
        }

        public static void WriteLine(Autodesk.Revit.DB.Element element, [CallerMemberName] string? origin = "", [CallerFilePath] string? filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Same format for a Revit element, printing its Name.
            string text = $"{element.Name} [{Path.GetFileName(filePath)} > {origin}() > Line {lineNumber}]";
            Console.WriteLine(text);
        }

        /// <summary>
        /// Show Error Dialog
        /// </summary>
        public static void Error(string message)
        {
            Autodesk.Revit.UI.TaskDialog td = new Autodesk.Revit.UI.TaskDialog("Error");
            td.MainContent = message;
            td.MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconError;
            // TitleAutoPrefix false keeps the title as given instead of prefixing it with the
            // add-in name.
            td.TitleAutoPrefix = false;
            td.Show();
        }

        /// <summary>
        /// Show Information Dialog
        /// </summary>
        public static void Information(string message)
        {
            Autodesk.Revit.UI.TaskDialog td = new Autodesk.Revit.UI.TaskDialog("Information");
            td.MainContent = message;
            td.MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation;
            td.TitleAutoPrefix = false;
            td.Show();
        }
    }
}

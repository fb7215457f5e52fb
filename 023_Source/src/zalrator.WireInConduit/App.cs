/*
 * Loader add-in that, while being constructed, restarts its log and creates one instance of each
 * other type in its own assembly that implements IExternalApplication and is not marked obsolete.
 * OnStartup and OnShutdown forward to those instances in list order, logging each call and writing
 * a journal comment. An exception is shown as a warning and the loop goes on to the next instance.
 * Both methods return Succeeded whatever the children do, and SkipLoader can turn the forwarding
 * off for a registration whose name ends in "_Skip".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using Autodesk.Windows;
#nullable disable
namespace zalrator.WireInConduit
{
    [App.AppLoader]
    public class App : IExternalApplication
    {
        public string Name => nameof(WireInConduit);
        /// <summary>
        /// This list is static and shared by every App instance, and each construction replaces it
        /// with fresh instances.
        /// </summary>
        static IList<IExternalApplication> _externalApplications;
        public IList<IExternalApplication> ExternalApplications => _externalApplications;
        public App()
        {
            Logger.Initialize();
            Logger.WriteLine(nameof(OnStartup), $"{GetType()}");

            // The obsolete test compares exact attribute types, so only ObsoleteAttribute itself
            // excludes a type. Activator needs a public parameterless constructor, and an
            // exception from any child constructor escapes App's constructor.
            _externalApplications = Assembly.GetExecutingAssembly().GetTypes()
                .Where(e => typeof(IExternalApplication).IsAssignableFrom(e))
                .Where(e => e != GetType())
                .Where(e => !e.GetCustomAttributes().Any(e => e.GetType().Equals(typeof(ObsoleteAttribute))))
                .Select(e => Activator.CreateInstance(e) as IExternalApplication)
                .ToList();
        }

        /// <summary>
        /// The Result each child returns is ignored.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            if (SkipLoader(application))
                return Result.Succeeded;
            foreach (var externalApplication in _externalApplications)
            {
                try
                {
                    Logger.WriteLine(nameof(OnStartup), $"{externalApplication} {externalApplication.GetHashCode()}");
                    application.ControlledApplication.WriteJournalComment($"{nameof(WireInConduit)} > OnStartup > {externalApplication}", false);
                    externalApplication.OnStartup(application);
                }
                catch (Exception ex)
                {
                    WriteWarning(ex.ToString());
                }
            }
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            if (SkipLoader(application))
                return Result.Succeeded;
            foreach (var externalApplication in _externalApplications)
            {
                try
                {
                    Logger.WriteLine(nameof(OnShutdown), $"{externalApplication} {externalApplication.GetHashCode()}");
                    application.ControlledApplication.WriteJournalComment($"{nameof(WireInConduit)} > OnShutdown > {externalApplication}", false);
                    externalApplication.OnShutdown(application);
                }
                catch (Exception ex)
                {
                    WriteWarning(ex.ToString());
                }
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// The prefix checks run first, so a name starting with "RevitPythonShell" or
        /// "RevitDynamoBIM" is never skipped. For example, "Tools_Skip" returns true and
        /// "RevitPythonShell_Skip" returns false. All checks are case-sensitive.
        /// </summary>
        private bool SkipLoader(UIControlledApplication application)
        {
            var addInName = application.ActiveAddInId.GetAddInName();
            Logger.WriteLine(nameof(SkipLoader), $"{addInName}");
            if (addInName.StartsWith("RevitPythonShell")) return false;
            if (addInName.StartsWith("RevitDynamoBIM")) return false;
            if (addInName.EndsWith("_Skip")) return true;
            return false;
        }

        public class AppLoaderAttribute : System.Attribute
        {

        }
        /// <summary>
        /// The message box is owned by Revit's main window when that window resolves to a WPF
        /// Window, and is shown unowned otherwise. Any failure while showing it is swallowed.
        /// </summary>
        private void WriteWarning(string text)
        {
            Logger.WriteLine(text);
            try
            {
                var presentationSource = HwndSource.FromHwnd(ComponentManager.ApplicationWindow);
                if (presentationSource?.RootVisual is Window window)
                {
                    System.Windows.MessageBox.Show(window, text);
                }
                else
                {
                    System.Windows.MessageBox.Show(text);
                }
            }
            catch { }
        }
        /// <summary>
        /// Logs to a file named after this namespace plus ".log", placed beside the executing
        /// assembly, e.g. "zalrator.WireInConduit.log".
        /// </summary>
        public static class Logger
        {
            static string _namespace = typeof(Logger).Namespace;
            const string _extension = ".log";

            public static string Location => System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            public static string FilePath => System.IO.Path.Combine(Location, _namespace + _extension);

            public static void WriteLine(Exception ex)
            {
                WriteLine("Exception", $"{ex}");
            }
            public static void WriteLine(string type, string text)
            {
                WriteLine(type + " > " + text);
            }
            /// <summary>
            /// Nothing is written unless the file already exists, so logging stays off until
            /// someone creates the file.
            /// </summary>
            public static void WriteLine(string text)
            {
                if (File.Exists(FilePath))
                {
                    WriteNextLine(FilePath, text);
                }
            }
            /// <summary>
            /// Deletes the log and starts it again with a timestamp line, but only when the file
            /// exists or createFile is true. The App constructor uses the default, so an existing
            /// log is cleared on each load, and errors are ignored.
            /// </summary>
            public static void Initialize(bool createFile = false)
            {
                try
                {
                    if (File.Exists(FilePath) || createFile)
                    {
                        File.Delete(FilePath);
                        WriteNextLine(FilePath, $"{DateTime.Now}");
                    }
                }
                catch { }
            }
            /// <summary>
            /// Opens and closes the file for every line and puts a timestamp before each entry.
            /// </summary>
            private static void WriteNextLine(string path, string text)
            {
                using (StreamWriter writer = File.AppendText(path))
                    writer.WriteLine($"{DateTime.Now} {text}");
            }
        }
    }
}

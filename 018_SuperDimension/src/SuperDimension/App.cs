/*
 * Acts as the single Revit entry point for the assembly. On construction it finds every other
 * non-obsolete IExternalApplication type in the assembly and creates one instance of each. It then
 * forwards OnStartup and OnShutdown to them in discovery order. Forwarding happens only when
 * IsValidLoader accepts the active add-in name, and a failure in one application is shown to the
 * user without stopping the rest. The nested Logger writes timestamped lines to a file beside the
 * assembly, but only when that file already exists, so logging is switched on by creating the
 * file.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Windows;
using System.IO;

namespace zalrator.SuperDimension
{
    /// <summary>
    /// App
    /// </summary>
    [AppLoader]
    public class App : IExternalApplication
    {
        /// <summary>
        /// Static, so it is shared by all App instances and is replaced each time one is
        /// constructed.
        /// </summary>
        private static IList<IExternalApplication> externalApplications;
        /// <summary>
        /// App
        /// </summary>
        public App()
        {
            // The logger is reset before the first log line, so an existing log starts empty for
            // this session.
            Logger.Initialize();
            Logger.WriteLine(nameof(OnStartup), $"{GetType()}");
            LoadExternalApplications();
        }

        private void LoadExternalApplications()
        {
            var type = typeof(IExternalApplication);
            // Each selected type is created through Activator.CreateInstance, so it needs a public
            // parameterless constructor. App itself is excluded because instantiating it here
            // would rerun this constructor without end.
            externalApplications =
              Assembly.GetExecutingAssembly().GetTypes()
                .Where(p => type.IsAssignableFrom(p))
                .Where(p => p != this.GetType())
                .Where(IgnoreObsoleteAttribute)
                .Select(p => Activator.CreateInstance(p) as IExternalApplication)
                .ToList();
        }

        /// <summary>
        /// OnStartup
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // When the loader check fails, no child application starts, yet Revit is still told
            // the startup succeeded.
            if (IsValidLoader(application))
                foreach (var externalApplication in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine(nameof(OnStartup), $"{externalApplication} \t{externalApplication.GetHashCode()}");
                        application.ControlledApplication.WriteJournalComment($@"API_SUCCESS {{ OnStartup {externalApplication} }}", false);
                        externalApplication.OnStartup(application);
                    }
                    catch (Exception e)
                    {
                        // Errors are caught per application, so later applications still start,
                        // and the method reports success regardless.
                        Show(e.ToString());
                    }
                }
            return Result.Succeeded;
        }

        /// <summary>
        /// OnShutdown
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            // Mirrors OnStartup: children are shut down in list order, only when the loader check
            // passes, and one failure does not stop the rest.
            if (IsValidLoader(application))
                foreach (var externalApplication in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine(nameof(OnShutdown), $"{externalApplication} \t{externalApplication.GetHashCode()}");
                        application.ControlledApplication.WriteJournalComment($@"API_SUCCESS {{ OnShutdown {externalApplication} }}", false);
                        externalApplication.OnShutdown(application);
                    }
                    catch (Exception e)
                    {
                        Show(e.ToString());
                    }
                }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns false for types marked [Obsolete], which drops them from the application list.
        /// </summary>
        private bool IgnoreObsoleteAttribute(Type type) => !
        (from e in type.GetCustomAttributes()
         where e.GetType().Equals(typeof(ObsoleteAttribute))
         select e).Any();

        /// <summary>
        /// The checks run in order, so names with the two allowed prefixes pass even though they
        /// end in Loader. For example, "zalrator.AppLoader.X" is accepted, "OtherLoader" is
        /// rejected and "Other" is accepted.
        /// </summary>
        private bool IsValidLoader(UIControlledApplication application)
        {
            var ActiveAddInId = application.ActiveAddInId.GetAddInName();
            Logger.WriteLine("ActiveAddInId", ActiveAddInId);
            if (ActiveAddInId.StartsWith("zalrator.Console")) return true;
            if (ActiveAddInId.StartsWith("zalrator.AppLoader")) return true;
            if (ActiveAddInId.EndsWith("Loader")) return false;
            return true;
        }

        private void Show(string text)
        {
            try
            {
                // Uses the Revit main window as the message box owner. If it cannot be resolved,
                // the text goes to the log instead.
                var hwndsource = (HwndSource.FromHwnd(ComponentManager.ApplicationWindow)).RootVisual as Window;
                MessageBox.Show(hwndsource, text);
            }
            catch
            {
                Logger.WriteLine(text);
            }
        }

        /// <summary>
        /// Logger
        /// </summary>
        public static class Logger
        {
            const string FileExt = ".log";
            /// <summary>
            /// A nested type reports the enclosing namespace, so the log file is named after
            /// zalrator.SuperDimension.
            /// </summary>
            static string FileName => typeof(Logger).Namespace;

            /// <summary>
            /// Location
            /// </summary>
            public static string Location => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            /// <summary>
            /// Log from Application
            /// </summary>
            public static string FilePath => Path.Combine(Location, FileName + FileExt);

            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(Exception ex)
            {
                WriteLine(nameof(Exception), $"{ex}");
            }

            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(string type, string text)
            {
                WriteLine(type + " " + text);
            }

            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(string text)
            {
                // Skips writing silently when the log file is missing.
                if (File.Exists(FilePath))
                    AppendText(FilePath, text);
            }

            /// <summary>
            /// Initialize
            /// </summary>
            public static void Initialize(bool createFile = false)
            {
                try
                {
                    // The non-short-circuit | evaluates both sides. With createFile true a new
                    // file is created; otherwise only an existing file is emptied. Any error is
                    // swallowed.
                    if (File.Exists(FilePath) | createFile)
                    {
                        File.Delete(FilePath);
                        AppendText(FilePath, "Initialize");
                    }
                }
                catch { }
            }

            /// <summary>
            /// AppendText
            /// </summary>
            private static void AppendText(string path, string message)
            {
                using (var sw = File.AppendText(path))
                {
                    // Each line is prefixed with the local time, formatted by the current culture.
                    message = $"{DateTime.Now}: {message}";
                    sw.WriteLine(message);
                }
            }
        }
    }
}

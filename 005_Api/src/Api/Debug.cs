using System;
using System.Diagnostics;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// Debugger
    /// </summary>
    public static class Debugger
    {
        /// <summary>
        /// Show Writeline
        /// </summary>
        public static bool Show { get; set; } = false;

        /// <summary>
        /// Activate Writeline
        /// </summary>
        public static void On()
        {
            Show = true;
        }

        /// <summary>
        /// Deactivate Writeline
        /// </summary>
        public static void Off()
        {
            Show = false;
        }
    }

    /// <summary>
    /// Debug
    /// </summary>
    public class Debug
    {
        /// <summary>
        /// Print Line message with arguments, if have to
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="args">arg's</param>
        public static void WriteLine(string message, params object[] args)
        {
            // Nothing is formatted or printed unless Debugger.Show is on. Formatting runs only
            // when arguments are given, so a message with braces and no arguments prints as
            // written.
            if (!Debugger.Show) return;
            if (args.Length > 0)
            {
                message = string.Format(message, args);
            }
            Println(message);
        }

        /// <summary>
        /// Print Line message with arguments, if have to
        /// </summary>
        /// <param name="message">message</param>
        public static void WriteLine(object message)
        {
            // Println checks Debugger.Show. message must not be null, since ToString is called on
            // it first.
            Println(message.ToString());
        }

        private static string GetMessage(string message)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The prefix comes from this library's own assembly name and version, not from the
            // calling add-in.
            return $"{assembly.GetApp()} {assembly.GetSemanticVersion()}: {message}";
        }

        /// <summary>
        /// Print message
        /// </summary>
        /// <param name="message">message</param>
        public static void Write(object message)
        {
            Print(message.ToString());
        }

        private static void Print(string message)
        {
            if (!Debugger.Show) return;

            Console.Write(GetMessage(message));
        }
        private static void Println(string message)
        {
            if (!Debugger.Show) return;

            Console.WriteLine(GetMessage(message));
        }
    }
}

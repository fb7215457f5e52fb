using System;

namespace jalviNo
{
    /// <summary>
    /// AppLogger: writes the add-in's log lines to the console (Debug lines only in a debug build).
    /// </summary>
    internal static class AppLogger
    {
        public static void Log(string message)
        {
            Console.WriteLine($"[EasyConduit] {message}");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void Debug(string message)
        {
            Log(message);
        }
    }

    internal static class ElementIdValueExtension
    {
        /// <summary>
        /// The value of the ElementId (Value since Revit 2024).
        /// </summary>
        public static long GetValue(this Autodesk.Revit.DB.ElementId elementId)
        {
            return elementId.Value;
        }
    }
}

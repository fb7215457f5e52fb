using System;
using Autodesk.Revit.UI;

namespace App.ConnectorTools
{
    /// <summary>
    /// ErrorReporter: reports an exception a command did not handle (log and message to the user)
    /// </summary>
    public static class ErrorReporter
    {
        /// <summary>
        /// Report
        /// </summary>
        public static void Report(Exception exception, object source)
        {
            zalrator.WireInConduit.App.Logger.WriteLine(exception);
            Console.WriteLine(exception);
            try
            {
                TaskDialog.Show(source?.ToString() ?? nameof(zalrator.WireInConduit), exception.Message);
            }
            catch { }
        }
    }
}

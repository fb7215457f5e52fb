using System;

namespace zalrator.ElectricalUtils.Revit.Debug
{
    public static class DebugUtilities
    {
        /// <summary>
        /// Shows the exception in development builds only.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowDevelopment(Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
}

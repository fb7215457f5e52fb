/*
 * Two Revit startup hooks, one for the UI application and one for the database-level application.
 * Each writes a line to the console when Revit starts it and when Revit shuts it down, then
 * reports success. Both classes carry the [Console] attribute.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;


namespace RevitAddin.ConsoleExample.Revit
{
    /// <summary>
    /// ConsoleAttribute has no members, so this tag adds no data of its own.
    /// </summary>
    [Console]
    public class App : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            Console.WriteLine($"Startup");
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            Console.WriteLine($"Shutdown");
            return Result.Succeeded;
        }
    }

    [Console]
    public class AppDB : IExternalDBApplication
    {
        /// <summary>
        /// Gets a ControlledApplication rather than a UIControlledApplication, so this hook has no
        /// UI objects to work with.
        /// </summary>
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            Console.WriteLine($"Startup DB");
            return ExternalDBApplicationResult.Succeeded;
        }
        /// <summary>
        /// Returning Succeeded reports a normal shutdown of the database-level application to
        /// Revit.
        /// </summary>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            Console.WriteLine($"Shutdown DB");
            return ExternalDBApplicationResult.Succeeded;
        }
    }
}

/*
 * Revit command that prints a static counter to the console and then increments it.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System;

namespace RevitAddin.ConsoleExample.Revit.Commands
{

    [Transaction(TransactionMode.Manual)]
    public class StaticCommand : IExternalCommand
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this command class.
        /// </summary>
        public static int MyProperty { get; set; }

        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elementSet)
        {
            UIApplication uiApp = commandData.Application;
            // Post-increment prints the current value and then adds one, so the first run prints 0
            // and the next prints 1.
            Console.WriteLine($"Static: {MyProperty++}");
            return Result.Succeeded;
        }
    }
}

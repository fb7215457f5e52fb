/*
 * Revit command whose Execute divides by a zero divisor, so it always ends in an exception passed
 * back to Revit, never a result.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System;

namespace RevitAddin.ConsoleExample.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ExceptionCommand : IExternalCommand
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elementSet)
        {
            int divisor = 0;
            UIApplication uiApp = commandData.Application;
            try
            {
                int value = 1;
                // Integer division by zero throws DivideByZeroException at run time.
                value = value / divisor;
            }
            catch (Exception)
            {

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
            return Result.Succeeded;
        }
    }
}

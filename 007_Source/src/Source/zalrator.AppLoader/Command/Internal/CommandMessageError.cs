/*
 * Sends three kinds of error report through the message and error services: a long text, a logged
 * exception and a caught runtime exception.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.AppLoader.Services;
using System;
using System.IO;
using System.Reflection;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandMessageError : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            string stack = "";
            // Builds 200 lines holding the numbers 0 to 199, which gives the message a long
            // multi-line body.
            for (int i = 0; i < 200; i++)
            {
                stack += $"{i}\n";
            }

            new MessageService().Show("Title", stack, true);

            Error.WriteLine("Execute Error", new FileNotFoundException("File Not Found", System.Reflection.Assembly.GetExecutingAssembly().Location), Error.ErrorLevel.ShowError);

            try
            {
                // The divisor is a variable, so this compiles and then throws
                // DivideByZeroException at run time, which is passed to Show(ex).
                int i = 0;
                int j = 1 / i;
            }
            catch (Exception ex)
            {
                new MessageService().Show(ex);
            }

            return Result.Succeeded;
        }
    }
}

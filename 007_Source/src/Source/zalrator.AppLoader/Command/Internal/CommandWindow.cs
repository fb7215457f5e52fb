/*
 * Opens the console window through AppConsole and reports Succeeded in every case unless
 * ConsoleWindow throws.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Consoles;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandWindow : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            AppConsole.ConsoleWindow();
            
            return Result.Succeeded;
        }
    }
}

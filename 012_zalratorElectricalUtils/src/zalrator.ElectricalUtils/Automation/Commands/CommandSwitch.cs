/*
 * Runs the ribbon switch-system command through RevitAutomation.SwitchCommand and reports
 * Succeeded even when no ribbon item was found or Execute returned false.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.ElectricalUtils.Services;
using zalrator.Revit.Async;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSwitch : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiapp = commandData.Application;
            RevitAutomation.SwitchCommand();
            return Result.Succeeded;
        }
    }
}

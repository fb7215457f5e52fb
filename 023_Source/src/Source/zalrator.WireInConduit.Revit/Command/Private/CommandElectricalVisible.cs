/*
 * Revit command that builds a new ElectricalHideController on each run and opens its dialog for
 * the current UI application.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Core.Controller;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandElectricalVisible : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            var controller = new ElectricalHideController();
            // Succeeded is returned once ShowDialog comes back; nothing from the dialog is
            // inspected here.
            controller.ShowDialog(uiapp);
            return Result.Succeeded;
        }
    }
}

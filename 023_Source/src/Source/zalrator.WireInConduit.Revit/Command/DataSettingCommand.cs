/*
 * External command that executes CreateWiresCommand with the active UI application and returns
 * Succeeded once it completes, with any exception propagating.
 */
using Commands;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - DataSetting")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class DataSettingCommand : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new CreateWiresCommand(UIApplication).Execute();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

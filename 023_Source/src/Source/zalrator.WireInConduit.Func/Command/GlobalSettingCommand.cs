/*
 * External command that builds the global setting controller from the active UI application and
 * executes it. The result is Succeeded once Execute returns, and any exception inside it
 * propagates.
 */
using Commands;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - Global Setting")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class GlobalSettingCommand : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new zalrator.WireInConduit.Revit.Core.GlobalSetting.GlobalSettingController(UIApplication).Execute();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

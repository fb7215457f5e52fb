/*
 * External command that retags existing wires through WireTagCommand.RetagWires. It shares
 * WireTagCommand with the obsolete DataInConduitCommand, which calls ExecuteAddTags instead.
 */
using Commands;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - Wire Update")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class WireUpdateCommand : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;
            new WireTagCommand(UIApplication).RetagWires();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

/*
 * External command that runs WireCommand's full Run with the active UI application and reports
 * success when it returns. Unlike CommandWireLength, it does not consult the version warning check
 * first.
 */
using CircuitParameterHelpers;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - Wire Automatic")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWireAutomagic : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new WireCommand(UIApplication).Run();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

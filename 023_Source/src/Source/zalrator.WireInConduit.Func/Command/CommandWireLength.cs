/*
 * External command that updates wire parameters through WireCommand.RunParameterUpdate, the same
 * WireCommand type that CommandWireAutomagic uses for its full run.
 */
using Autodesk.Revit.Attributes;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.UI.ContextMenu;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWireLength : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            // Cancels before any update when the version warning check returns true for the two
            // string-table entries.
            if (WarningVersionUtils.WarningVersionEquals(UIApplication.Application, StringTable.StringAt882(), StringTable.StringAt883()))
                return Autodesk.Revit.UI.Result.Cancelled;

            new WireCommand(UIApplication).RunParameterUpdate();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

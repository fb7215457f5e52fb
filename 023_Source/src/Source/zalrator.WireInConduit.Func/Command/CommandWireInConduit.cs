/*
 * External command that constructs WireInConduit with the active UI application and executes it.
 * It returns Succeeded once Execute returns, and exceptions from it propagate.
 */
using CircuitParameterHelpers;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - WireInConduit")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWireInConduit : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new WireInConduit(UIApplication).Execute();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

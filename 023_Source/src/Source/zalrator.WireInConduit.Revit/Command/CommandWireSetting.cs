/*
 * External command that executes WireConfigurationCommand with the active UI application and
 * reports Succeeded once that call returns.
 */
using CircuitParameterHelpers;
using zalrator.Revit.UI.ContextMenu;

namespace zalrator.WireInConduit.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWireSetting : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new WireConfigurationCommand(UIApplication).Execute();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

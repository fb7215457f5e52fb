/*
 * External command that tags conduits across the active document through
 * ConduitTagger.TagActiveDocument. It reports success when tagging returns.
 */
using CircuitParameterHelpers;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - TagInConduit")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class TagInConduitCommand : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            new ConduitTagger(UIApplication).TagActiveDocument();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

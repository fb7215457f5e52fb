/*
 * External command that runs FamilyMaintenance with the active UI application and reports success
 * when it returns. Unlike most sibling commands, it carries no display name attribute.
 */
using CircuitParameterHelpers;

namespace zalrator.WireInConduit.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandWireFamily : ExternalCommand
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;
            new FamilyMaintenance(UIApplication).Run();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

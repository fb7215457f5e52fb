/*
 * Marked obsolete, this command implements IExternalCommand directly instead of deriving from
 * ExternalCommand. It adds wire tags through WireTagCommand.ExecuteAddTags, returns success, and
 * leaves message and elements untouched.
 */
using Autodesk.Revit.Attributes;
using Commands;
using zalrator.Revit.UI.ContextMenu;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - DataInConduit")]
    [Transaction(TransactionMode.Manual)]
    [System.Obsolete]
    public class DataInConduitCommand : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            var UIApplication = commandData.Application;

            new WireTagCommand(UIApplication).ExecuteAddTags();

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

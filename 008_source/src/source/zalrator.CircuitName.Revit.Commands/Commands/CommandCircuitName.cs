using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Controllers;

namespace zalrator.CircuitName.Revit.Commands
{
    /// <summary>
    /// Names every circuit through the "Circuit Name" shared parameter and the naming scheme made of it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandCircuitName : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiapp = commandData.Application;

            var sharedParameterController = new SharedParameterController(uiapp);
            if (!sharedParameterController.Exists())
                sharedParameterController.Create();

            new CircuitNamingController(uiapp).Create();
            new ElectricalEquipamentController(uiapp).UpdateByProject();
            new ElectricalSystemController(uiapp).UpdateCircuitNames();

            return Result.Succeeded;
        }
    }
}

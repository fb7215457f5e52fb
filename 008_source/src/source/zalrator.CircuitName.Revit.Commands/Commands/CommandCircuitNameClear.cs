using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Controllers;

namespace zalrator.CircuitName.Revit.Commands
{
    /// <summary>
    /// Empties the "Circuit Name" of every circuit.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandCircuitNameClear : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new ElectricalSystemController(commandData.Application).Clear();
            return Result.Succeeded;
        }
    }
}

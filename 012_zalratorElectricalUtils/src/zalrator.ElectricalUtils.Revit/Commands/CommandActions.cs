using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Controllers;
using zalrator.ElectricalUtils.Services;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    // The ribbon's actions: the circuit creations run through RevitTask, in Revit API context after the command.

    [Transaction(TransactionMode.Manual)]
    public class CommandCreatePower : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Power(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateData : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Data(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateTelephone : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Telephone(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateSecurity : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Security(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateFireAlarm : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.FireAlarm(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateNurseCall : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.NurseCall(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateControls : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Controls(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateCommunication : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Communication(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCreateSwitch : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { CreateCircuit.Switch(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCircuitRemove : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { new CircuitController(commandData.Application).Remove(); return Result.Succeeded; }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandCircuitSelect : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { new CircuitController(commandData.Application).Select(); return Result.Succeeded; }
    }
}

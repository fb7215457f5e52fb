using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Revit.Availability;
using zalrator.ElectricalUtils.Revit.Commands;
using zalrator.ElectricalUtils.Revit.Images;
using zalrator.Revit.Async;
using zalrator.Revit.UI;

namespace zalrator.ElectricalUtils.Revit
{
    public class App : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            RevitTask.Initialize();

            var panel = application.CreatePanel("zalrator", "Electrical Utils");
            panel.CreatePushButton<CommandCreatePower, AvailableOnProject>("Power").SetLargeImage(Ribbon.Power);
            panel.CreatePushButton<CommandCreateData, AvailableOnProject>("Data").SetLargeImage(Ribbon.Data);
            panel.CreatePushButton<CommandCreateTelephone, AvailableOnProject>("Telephone").SetLargeImage(Ribbon.Telephone);
            panel.CreatePushButton<CommandCreateSecurity, AvailableOnProject>("Security").SetLargeImage(Ribbon.Security);
            panel.CreatePushButton<CommandCreateFireAlarm, AvailableOnProject>("Fire Alarm").SetLargeImage(Ribbon.Alarm);
            panel.CreatePushButton<CommandCreateNurseCall, AvailableOnProject>("Nurse Call").SetLargeImage(Ribbon.Nurse);
            panel.CreatePushButton<CommandCreateControls, AvailableOnProject>("Controls").SetLargeImage(Ribbon.Control);
            panel.CreatePushButton<CommandCreateCommunication, AvailableOnProject>("Communication").SetLargeImage(Ribbon.Communication);
            panel.CreatePushButton<CommandCreateSwitch, AvailableOnProject>("Switch").SetLargeImage(Ribbon.Switch);
            panel.CreatePushButton<CommandCircuitRemove, AvailableOnProject>("Remove").SetLargeImage(Ribbon.RemoveElement);
            panel.CreatePushButton<CommandCircuitSelect, AvailableOnProject>("Circuit").SetLargeImage(Ribbon.CircuitEdit);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}

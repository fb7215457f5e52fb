/*
 * Toggles the application-wide electrical-enabled flag and writes the new state to the console. It
 * then reads the active document's electrical settings, logging any exception from that read
 * instead of failing the command.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandElectricalEnabled : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elementSet)
        {
            var UIApplication = commandData.Application;
            var document = UIApplication.ActiveUIDocument.Document;
            var application = UIApplication.Application;

            // Flips the current value, so each run reverses the previous one.
            application.IsElectricalEnabled = !application.IsElectricalEnabled;
            Console.WriteLine($"Application IsElectricalEnabled: {application.IsElectricalEnabled}");

            try
            {
                var electricalSetting = document.Settings.ElectricalSetting;
            }
            catch (Exception e)
            {
                // An exception from the settings read is only printed, and the command still
                // reports success.
                Console.WriteLine(e);
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Test command that writes image resources through ResourceSaveHelper.Save and prints each
 * returned value to the console. The first loop saves eleven Ribbon image entries. The second loop
 * saves four RibbonThemed icons for each of eleven base names: sizes 32 and 16 with the default
 * third argument, then 32 and 16 with it set to true.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Revit.Images;
using zalrator.ElectricalUtils.Services;
using zalrator.ElectricalUtils.Selections;
using System;
using System.Diagnostics;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSaveResources : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            foreach (var image in new string[]
            {
                Ribbon.Power,
                Ribbon.Telephone,
                Ribbon.Data,
                Ribbon.Communication,
                Ribbon.Control,
                Ribbon.Alarm,
                Ribbon.Nurse,
                Ribbon.Security,
                Ribbon.Switch,
                Ribbon.RemoveElement,
                Ribbon.CircuitEdit
            })
                Console.WriteLine(ResourceSaveHelper.Save(image));

            foreach (var image in new string[]
            {
                "system_electrical_circuit_power_create",
                "system_electrical_circuit_communication_create",
                "system_electrical_circuit_control_create",
                "system_electrical_circuit_data_create",
                "system_electrical_circuit_fire_alarm_create",
                "system_electrical_circuit_nurse_call_create",
                "system_electrical_circuit_security_create",
                "system_electrical_circuit_telephone_create",
                "system_switch_create",
                "device_or_element_remove",
                "circuit_edit",
            })
            {
                // There are four calls per name, so the eleven names produce 44 saves. Changing
                // the sizes or flag combinations changes that count and the files written.
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.Icon(image, 32)));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.Icon(image, 16)));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.Icon(image, 32, true)));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.Icon(image, 16, true)));
            }
            return Result.Succeeded;
        }
    }
}

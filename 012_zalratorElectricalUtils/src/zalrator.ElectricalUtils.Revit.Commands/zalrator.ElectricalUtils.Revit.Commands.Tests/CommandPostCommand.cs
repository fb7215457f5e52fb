/*
 * Test command that looks up a ribbon item by a fixed id string, writes it to the console, and
 * runs it through RibbonItemHandlerExtension.Execute. That call returns false without acting when
 * the item is null or cannot run.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.ElectricalUtils.Extensions;
using System;
using System.Windows;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandPostCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            var input = "Dialog_BuildingSystems_RbsCreateCircuitGroup:Control_BuildingSystems_RbsCreatePowerCircuit";
            var button = RibbonItemHandlerExtension.FindRibbonItem(input);
            Console.WriteLine(button);
            button.Execute();
            return Result.Succeeded;
        }

    }

}

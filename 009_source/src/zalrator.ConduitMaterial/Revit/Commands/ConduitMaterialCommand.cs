/*
 * Ribbon button command that builds a CommandViewController over the current Revit application and
 * calls CreateUpdateConduitMaterial, returning Succeeded in every case.
 */
using zalrator.ConduitMaterial.Services;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows.Controls;

namespace zalrator.ConduitMaterial.Revit.Commands
{
    /// <summary>
    /// Manual transaction mode: Revit starts no transaction around Execute.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ConduitMaterialCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref String message, ElementSet elementSet)
        {
            CommandViewController controller = new CommandViewController(commandData.Application);
            controller.CreateUpdateConduitMaterial();

            return Result.Succeeded;
        }
    }
}

/*
 * External command that returns Succeeded at once when Api.CheckIsNotFull is true, and otherwise
 * hands the Revit application to ConduitMaterialController and runs UpdateConduits.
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
    /// Manual mode: Revit opens no transaction here, so any model change must start its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandUpdateConduits : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref String message, ElementSet elementSet)
        {
            UIApplication uiApp = commandData.Application;
            if (Api.CheckIsNotFull)
                return Result.Succeeded;

            ConduitMaterialController conduitMaterialController = new ConduitMaterialController(uiApp);
            conduitMaterialController.UpdateConduits();

            return Result.Succeeded;
        }
    }
}

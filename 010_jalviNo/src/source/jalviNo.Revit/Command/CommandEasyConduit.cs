/*
 * Opens the EasyConduit window through the shared view model, unless Api.CheckIsNotFull is true.
 * The ribbon button pairs this command with the AvailableOnProject availability class.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using jalviNo.ViewModels;
using System.ComponentModel;

namespace jalviNo.Revit.Command
{
    [DisplayName("Command - EasyConduit")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class CommandEasyConduit : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var app = commandData.Application;

            // When Api.CheckIsNotFull is true, the command returns Succeeded without showing
            // anything.
            if (Api.CheckIsNotFull)
                return Result.Succeeded;

            EasyConduitViewModel.ViewModel.ExecuteShow();

            return Result.Succeeded;
        }
    }
}

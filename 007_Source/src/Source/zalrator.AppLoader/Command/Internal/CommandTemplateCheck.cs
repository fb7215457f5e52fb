/*
 * Runs the template check of TemplateDotnetService with both flags set to false and writes its
 * result to the console.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandTemplateCheck : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            TemplateDotnetService templateDotnetService = new TemplateDotnetService();

            // The result goes out through Console, so it appears wherever console output is routed
            // for this process.
            var result = templateDotnetService.Check(false, false);
            Console.WriteLine(result);

            return Result.Succeeded;
        }
    }
}

/*
 * Fills the options view model with entries decoded from embedded help text and from the solution
 * name, then shows it if any were collected. A background task later overwrites one of the values.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using zalrator.AppLoader.ViewModels;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandDotnet : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            DotnetSdkService dotnetSdkService = new DotnetSdkService();

            string slnName = $"zalrator-revit-addin-sln";

            var options = OptionsViewModel.ViewModel;
            // Clearing first means only this run's entries remain when the same view model
            // instance was filled before.
            options.Models.Clear();

            var solutionDotnetService = new SolutionDotnetService("Revit");
            string shortHelp =
@"
zalrator - Solution Revit Addin Template (C#)
Autor: zalrator
Descrição: zalrator Solution for Revit C# .NET add-in project with Build
Opções:                                          
  -C|--Company  Set Project Company PropertyGroup
                string - Optional                
                Padrão: Company                  

  -A|--Authors  Set Project Authors PropertyGroup
                string - Optional                
                Padrão: Authors                  

  -L|--License  Set Project License MIT   
                bool - Optional
                Padrão: true
";
            // The help-text entries are added before the Decode results, so they hold the first
            // positions in Models.
            var regexes = solutionDotnetService.DecodeOptionsWithoutRegex(shortHelp);

            foreach (var model in regexes)
            {
                options.Models.Add(model);
            }

            var models = solutionDotnetService.Decode(slnName);
            foreach (var model in models)
            {
                options.Models.Add(model);
            }

            // The task is not awaited, so Execute goes on to Set and Show at once. About a second
            // later a thread-pool thread sets the first entry's Value to "Teste", which is a
            // help-text entry when one was decoded.
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                options.Models.FirstOrDefault().Value = "Teste";
            });
            options.Set("zalrator", "Jordan");

            if (options.Models.Any())
                options.Show();

            return Result.Succeeded;
        }
    }
}

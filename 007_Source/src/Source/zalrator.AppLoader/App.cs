using Autodesk.Revit.UI;
using zalrator.AppLoader.Command.Internal;
using zalrator.AppLoader.Services;
using zalrator.Revit.Async;
using zalrator.Revit.UI;
using System.Linq;

namespace zalrator.AppLoader
{
    public class App : IExternalApplication
    {
        static RibbonPanel ribbonPanel;

        static ApplicationUpdaterService applicationUpdaterService;

        public Result OnStartup(UIControlledApplication application)
        {
            CommandService.UIControlledApplication = application;
            RevitTask.Initialize();

            ribbonPanel = application.CreatePanel("AppLoader");
            ribbonPanel.CreatePushButton<CommandViewModel>("AppLoader")
                .SetToolTip("Load add-in assemblies, run their commands and load them again when they change.");
            ribbonPanel.CreatePushButton<CommandWindow>("Console")
                .SetToolTip("Show the Console and Trace output.");
            ribbonPanel.CreatePulldownButton("Dotnet",
                ribbonPanel.NewPushButtonData<CommandDotnet>("New Solution"),
                ribbonPanel.NewPushButtonData<CommandTemplateInstall>("Template Install"),
                ribbonPanel.NewPushButtonData<CommandTemplateUninstall>("Template Uninstall"),
                ribbonPanel.NewPushButtonData<CommandTemplateCheck>("Template Check"),
                ribbonPanel.NewPushButtonData<CommandNugetMetadata>("NuGet Versions"),
                ribbonPanel.NewPushButtonData<CommandMessageError>("Message Error"));

            applicationUpdaterService = new ApplicationUpdaterService();
            foreach (var applicationModel in AddInManagerFactory.GetAddInManagerViewModel().Applications.Where(e => e.IsEnabled).ToList())
                AddInManagerFactory.CommandFactory.EnableDisableCommandService(applicationModel.Name, true);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            applicationUpdaterService?.Dispose();
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }
    }
}

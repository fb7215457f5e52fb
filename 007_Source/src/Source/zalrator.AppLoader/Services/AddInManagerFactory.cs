/*
 * Builds and keeps the single add-in manager view model and the command factory that feeds it.
 * Initialize creates both once; the factory's add event and the public insert and remove methods
 * then keep the view model's Applications collection in step with loaded command services.
 * GetAddInManagerViewModel reads the saved application list through CommandFileService and turns
 * each entry into an ApplicationModel, falling back to the saved data when no command service can
 * be made for it. Entries are matched by Name, so re-adding an application replaces its old entry
 * instead of adding a duplicate.
 */
using Autodesk.Windows;
using zalrator.AppLoader.Models;
using zalrator.AppLoader.ViewModels;
using zalrator.Revit.Async;
using zalrator.Revit.Mvvm;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// CommandFactory
    /// </summary>
    public static class AddInManagerFactory
    {
        private static CommandFactory commandFactory;
        private static AddInManagerViewModel addInManagerViewModel;

        /// <summary>
        /// CommandFactory
        /// </summary>
        public static CommandFactory CommandFactory => commandFactory;

        /// <summary>
        /// Initialize
        /// </summary>
        public static void Initialize()
        {
            // Each field is created only when null, so repeated calls are harmless and the event
            // handler is attached only once.
            if (addInManagerViewModel == null)
                addInManagerViewModel = new AddInManagerViewModel();

            if (commandFactory == null)
            {
                commandFactory = new CommandFactory();
                // Any application the factory reports later is pushed into the view model with
                // updateOrder set to true.
                commandFactory.OnAddCommand += (application) =>
                {
                    AddCommandModelToViewModel(application.GetApplicationModel(), true);
                };
            }
        }

        /// <summary>
        /// GetAddInManagerViewModel
        /// </summary>
        /// <returns></returns>
        public static AddInManagerViewModel GetAddInManagerViewModel()
        {
            // Initialize runs first so both fields exist before the saved list is read.
            Initialize();

            {
                var commandFile = new CommandFileService();
                var applications = commandFile.Load().Applications;
                var appOrder = applications.OrderBy(c => c.Name);

                // Entries are added in name order; an entry whose name is already present is
                // removed and re-added, so calling this again keeps the count the same.
                foreach (var app in appOrder.ToList())
                    AddCommandModelToViewModel(GetApplicationModel(app), updateOrder: false);
            }

            return addInManagerViewModel;
        }
        private static void AddCommandModelToViewModel(ApplicationModel applicationModel, bool updateOrder = false)
        {
            // A null model, which GetApplicationModel(string) returns when no command service is
            // found, is logged and not added.
            if (applicationModel == null)
            {
                const string errorMessage = $"ApplicationModel is null";
                var errorLevel = Error.ErrorLevel.ShowError;
                Error.WriteLine(errorMessage, errorLevel);
                return;
            }

            try
            {
                // The name match uses string.Equals, so it is ordinal and case-sensitive: "MyApp"
                // and "myapp" give two entries.
                var exists = addInManagerViewModel.Applications.FirstOrDefault(e => e.Name.Equals(applicationModel.Name));

                // Removing and then adding moves a replaced entry to the end of the collection.
                if (exists is not null)
                    addInManagerViewModel.Applications.Remove(exists);

                addInManagerViewModel.Applications.Add(applicationModel);

                if (updateOrder)
                    addInManagerViewModel.Applications.OrderBy(e => e.Name);
            }
            catch (Exception ex)
            {
                Error.WriteLine($"Add ApplicationModel", ex, Error.ErrorLevel.ShowError);
            }
        }

        /// <summary>
        /// Insert a new path in the Assembly
        /// </summary>
        /// <param name="path"></param>
        /// <param name="removeAppend"></param>
        public static void InsertLoadApplicationModelWithPath(string path, bool removeAppend = true)
        {
            // RemoveToOutputPath may return null; the path is then kept as given.
            if (removeAppend)
                path = AppendTargetFrameworkUtils.RemoveToOutputPath(path) ?? path;
            try
            {
                AddCommandModelToViewModel(GetApplicationModel(path), updateOrder: true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Insert a new path in the Assembly
        /// </summary>
        /// <param name="path"></param>
        /// <param name="removeAppend"></param>
        public static Task InsertLoadApplicationModelWithPathAsync(string path, bool removeAppend = true)
        {
            // Runs the synchronous insert inside RevitTask.Run and returns that task to the
            // caller.
            return RevitTask.Run(() =>
            {
                InsertLoadApplicationModelWithPath(path, removeAppend);
            });
        }


        /// <summary>
        /// Remove Application Model Async
        /// </summary>
        /// <param name="applicationModel"></param>
        public static Task RemoveApplicationModelAsync(ApplicationModel applicationModel)
        {
            return RevitTask.Run(() =>
            {
                // The command service is removed only when the model was actually in the
                // collection.
                if (addInManagerViewModel.Applications.Remove(applicationModel))
                {
                    commandFactory.RemoveCommandService(applicationModel.Name);
                }
            });
        }

        /// <summary>
        /// The service is marked AutoEnable and enabled before its model is read, so a path-loaded
        /// application starts enabled.
        /// </summary>
        private static ApplicationModel GetApplicationModel(string path)
        {
            var commandService = GetCommandService(path);
            if (commandService is null) return null;
            commandService.AutoEnable = true;
            commandService.Enable();
            return commandService.GetApplicationModel();
        }
        /// <summary>
        /// The JSON-only model is the fallback, so a saved application still shows up when its
        /// service cannot be created.
        /// </summary>
        private static ApplicationModel GetApplicationModel(ApplicationJsonData data)
        {
            var model = new ApplicationModel
            {
                Name = data.Name,
                Path = data.Path,
                IsExpanded = data.IsExpanded,
                IsEnabled = data.IsEnabled,
            };

            var commandService = GetCommandService(data);
            if (commandService is not null)
            {
                // The service's model replaces the fallback, but the saved IsExpanded and
                // IsEnabled flags are copied back onto it.
                model = commandService.GetApplicationModel();
                model.IsExpanded = data.IsExpanded;
                model.IsEnabled = data.IsEnabled;
            }

            return model;
        }

        /// <summary>
        /// Flips IsEnabled, asks the factory to enable or disable the named service to match, and
        /// rebuilds Items from its commands sorted by name, each with the application's path.
        /// </summary>
        internal static void EnableDisableCommandsModel(ApplicationModel commandsModel)
        {
            commandsModel.IsEnabled = !commandsModel.IsEnabled;
            commandsModel.Items.Clear();
            foreach (var commandName in commandFactory.EnableDisableCommandService(commandsModel.Name, commandsModel.IsEnabled).GetCommands().OrderBy(str => str))
            {
                commandsModel.Items.Add(new CommandModel
                {
                    Name = commandName,
                    Path = commandsModel.Path
                });
            }
        }

        /// <summary>
        /// GetCommandService
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static CommandService GetCommandService(ApplicationJsonData data)
        {
            return GetCommandService(data.Path);
        }

        /// <summary>
        /// GetCommandService
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static CommandService GetCommandService(string path)
        {
            // The service is looked up by the name from GetAssemblyInternalName together with the
            // path.
            var assemblyName = AssemblyNameExtension.GetAssemblyInternalName(path);
            return commandFactory.GetCommandService(assemblyName, path);
        }
    }
}

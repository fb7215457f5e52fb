using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Models;
using zalrator.AppLoader.Services;
using zalrator.Revit.Mvvm;
using System.Collections.ObjectModel;

namespace zalrator.AppLoader.ViewModels
{
    /// <summary>
    /// AddInManagerViewModel: the loaded applications and their commands
    /// </summary>
    public class AddInManagerViewModel : ObservableObject
    {
        public AddInManagerViewModel()
        {
            AddCommand = new RelayCommand(Add);
            RemoveCommand = new RelayCommand<ApplicationModel>(Remove);
            EnableDisableCommand = new RelayCommand<ApplicationModel>(AddInManagerFactory.EnableDisableCommandsModel);
            ExecuteCommand = new RelayCommand<CommandModel>(e => Execute(e));
        }

        public ObservableCollection<ApplicationModel> Applications { get; } = new ObservableCollection<ApplicationModel>();

        /// <summary>
        /// The data of the command that shows the window, given to the commands it executes
        /// </summary>
        public ExternalCommandData CommandData { get; set; }
        public ElementSet Elements { get; set; }

        public IRelayCommand AddCommand { get; }
        public IRelayCommand RemoveCommand { get; }
        public IRelayCommand EnableDisableCommand { get; }
        public IRelayCommand ExecuteCommand { get; }

        private void Add()
        {
            var path = new FilePathService().GetPathDll();
            if (!string.IsNullOrEmpty(path))
                AddInManagerFactory.InsertLoadApplicationModelWithPath(path);
        }

        private void Remove(ApplicationModel applicationModel)
        {
            if (applicationModel != null)
                AddInManagerFactory.RemoveApplicationModelAsync(applicationModel);
        }

        public Result Execute(CommandModel commandModel)
        {
            var commandService = AddInManagerFactory.GetCommandService(commandModel.Path);
            if (commandService is null)
                return Result.Failed;

            var message = string.Empty;
            var result = commandService.Execute(commandModel.Name, CommandData, ref message, Elements ?? new ElementSet());
            Message.WriteLine($"{commandModel.Name}: {result} {message}".Trim(), Message.MessageLevel.ShowMessage);
            return result;
        }
    }
}

using zalrator.Revit.Mvvm;
using System.Collections.ObjectModel;

namespace zalrator.AppLoader.Models
{
    /// <summary>
    /// ApplicationModel: a loaded add-in assembly and its commands
    /// </summary>
    public class ApplicationModel : ObservableObject
    {
        private string name;
        private string path;
        private bool isExpanded;
        private bool isEnabled;

        public string Name { get => name; set => Set(ref name, value); }
        public string Path { get => path; set => Set(ref path, value); }
        public bool IsExpanded { get => isExpanded; set => Set(ref isExpanded, value); }
        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }
        public ObservableCollection<CommandModel> Items { get; } = new ObservableCollection<CommandModel>();

        public override string ToString() => Name;
    }
}

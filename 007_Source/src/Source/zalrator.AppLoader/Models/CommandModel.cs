using zalrator.Revit.Mvvm;

namespace zalrator.AppLoader.Models
{
    /// <summary>
    /// CommandModel: an IExternalCommand (full class name) of an assembly path
    /// </summary>
    public class CommandModel : ObservableObject
    {
        private string name;
        private string path;

        public string Name { get => name; set => Set(ref name, value); }
        public string Path { get => path; set => Set(ref path, value); }

        public override string ToString() => Name;
    }
}

namespace zalrator.AppLoader.Models
{
    /// <summary>
    /// ApplicationJsonData: an application as saved in the list of apps
    /// </summary>
    public class ApplicationJsonData
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsEnabled { get; set; }
    }
}

using zalrator.AppLoader.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// CommandFileService: the saved list of apps (json)
    /// </summary>
    public class CommandFileService
    {
        private const string FILE_NAME = "AppLoader.json";

        public CommandFileService(string filePath = null)
        {
            FilePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "zalrator.AppLoader", FILE_NAME);
        }

        public string FilePath { get; }

        public CommandFileData Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return File.ReadAllText(FilePath).FromJson<CommandFileData>() ?? new CommandFileData();
            }
            catch (Exception ex)
            {
                Error.WriteLine($"Load {FilePath}", ex, Error.ErrorLevel.ShowError);
            }
            return new CommandFileData();
        }

        public void Save(IEnumerable<ApplicationModel> applications)
        {
            var data = new CommandFileData
            {
                Applications = applications.Select(e => new ApplicationJsonData
                {
                    Name = e.Name,
                    Path = e.Path,
                    IsExpanded = e.IsExpanded,
                    IsEnabled = e.IsEnabled,
                }).ToList()
            };
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, data.ToJson(true));
        }
    }

    /// <summary>
    /// CommandFileData
    /// </summary>
    public class CommandFileData
    {
        public List<ApplicationJsonData> Applications { get; set; } = new List<ApplicationJsonData>();
    }
}

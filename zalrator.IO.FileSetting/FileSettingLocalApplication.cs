using Newtonsoft.Json;
using System;
using System.IO;

namespace zalrator.IO.FileSetting
{
    /// <summary>
    /// Settings data kept as JSON in the local application data folder of the add-in:
    /// LocalApplicationData/(assembly of T)/(name of T).json.
    /// </summary>
    public class FileSettingLocalApplication<T> : IFileSettingData<T> where T : class, new()
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new ElementIdJsonConverter() }
        };

        private T data;

        private string FilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            typeof(T).Assembly.GetName().Name,
            typeof(T).Name + ".json");

        public T Data => data ?? (data = Read() ?? new T());

        public void Update(Action<T> update)
        {
            update?.Invoke(Data);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, settings));
        }

        private T Read()
        {
            try
            {
                return File.Exists(FilePath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath), settings) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

/*
 * Wraps Newtonsoft.Json with settings that register the two ElementId converters, so ids and
 * id-keyed dictionaries serialize as numbers.
 */
namespace zalrator.Revit.ExtensibleStorage.Utils
{
    using Newtonsoft.Json;
    using zalrator.Revit.ExtensibleStorage.Converters;

    public class JsonService : IJsonService
    {
        protected readonly JsonSerializerSettings settings;
        public JsonSerializerSettings Settings => settings;
        public JsonService()
        {
            settings = new JsonSerializerSettings();
            settings.Converters.Add(new ElementIdConverter());
            settings.Converters.Add(new ElementIdDictionaryConverter());
        }
        public string Serialize(object obj)
        {
            if (obj is null) return null;
            // Strings pass through untouched in both directions, so "abc" is stored as abc rather
            // than as a quoted JSON string; null likewise maps to null.
            if (obj is string str) return str;
            return JsonConvert.SerializeObject(obj, settings);
        }
        public T Deserialize<T>(string json)
        {
            if (json is null) return default;
            if (typeof(T) == typeof(string)) return (T)(object)json;
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}

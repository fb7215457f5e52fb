namespace zalrator.Revit.ExtensibleStorage.Utils
{
    public interface IJsonService
    {
        /// <summary>
        /// Serializes the specified object to a JSON string.
        /// </summary>
        string Serialize(object obj);

        /// <summary>
        /// Deserializes the JSON to the specified .NET type.
        /// </summary>
        T Deserialize<T>(string str);
    }

    public static class JsonExtension
    {
        /// <summary>
        /// This single shared instance is the service RevitJsonStorage uses when none is passed in.
        /// </summary>
        public static IJsonService JsonService { get; } = new JsonService();

        /// <inheritdoc cref="IJsonService.Serialize(object)"/>
        public static string ToJson(this object obj)
        {
            return JsonService.Serialize(obj);
        }

        /// <inheritdoc cref="IJsonService.Deserialize{T}(string)"/>
        public static T FromJson<T>(this string json)
        {
            return JsonService.Deserialize<T>(json);
        }
    }
}

using Newtonsoft.Json;

namespace zalrator.AppLoader
{
    /// <summary>
    /// JsonExtension
    /// </summary>
    public static class JsonExtension
    {
        public static string ToJson(this object value, bool indented = false)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(this string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}

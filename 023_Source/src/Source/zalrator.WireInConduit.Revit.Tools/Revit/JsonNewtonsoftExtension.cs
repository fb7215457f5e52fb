/*
 * Extension helpers that send every JSON conversion through one shared JsonService instance;
 * FromJson and ToJson simply forward to Deserialize and Serialize.
 */
namespace zalrator.WireInConduit.Revit.Command.Private
{
    public static class JsonNewtonsoftExtension
    {
        /// <summary>
        /// Static field, so it is created once per type load and reused by every call below.
        /// </summary>
        private static zalrator.Revit.ExtensibleStorage.Utils.IJsonService jsonService = new zalrator.Revit.ExtensibleStorage.Utils.JsonService();
        public static T Deserialize<T>(this string value) => jsonService.Deserialize<T>(value);
        public static string Serialize(object value) => jsonService.Serialize(value);
        public static T FromJson<T>(this string value) => value.Deserialize<T>();
        public static string ToJson(this object value) => Serialize(value);
    }
}

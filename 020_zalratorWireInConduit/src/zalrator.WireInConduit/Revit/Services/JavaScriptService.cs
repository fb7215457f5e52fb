/*
 * Serializes and deserializes objects as JSON with Newtonsoft.Json, using one settings object
 * shared by every call. A nested converter handles Revit ElementId values. Converters passed to
 * Add join the same list and affect every later call.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    public class JavaScriptService
    {
        private readonly JsonSerializerSettings settings;
        public JavaScriptService()
        {
            settings = new JsonSerializerSettings();
            settings.Converters.Add(new ElementIdConverter());
        }
        public void Add(JsonConverter jsonConverter)
        {
            settings.Converters.Add(jsonConverter);
        }
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
        public T Deserialize<T>(string str)
        {
            return JsonConvert.DeserializeObject<T>(str, settings);
        }
        private class ElementIdConverter : JsonConverter
        {
            /// <summary>
            /// Property whose number the reader turns back into an ElementId.
            /// </summary>
            private const string ElementIdKey = "IntegerValue";
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ElementId);
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var jsonObject = JObject.Load(reader);
                // A JSON null has already returned null; otherwise the number under IntegerValue
                // is read as an int and rebuilt through ElementIdUtils.New.
                var elementIdValue = (int)jsonObject[ElementIdKey];
                return ElementIdUtils.New(elementIdValue);
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // JToken.FromObject uses a fresh default serializer rather than these settings, so
                // this converter is not re-entered, and the ElementId's public properties are
                // written as an object.
                JToken jt = JToken.FromObject(value);
                jt.WriteTo(writer);
            }
        }
    }
}

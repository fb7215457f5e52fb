using Autodesk.Revit.DB;
using Newtonsoft.Json;
using System;

namespace zalrator.IO.FileSetting
{
    /// <summary>
    /// An ElementId is written as its value.
    /// </summary>
    internal class ElementIdJsonConverter : JsonConverter<ElementId>
    {
        public override void WriteJson(JsonWriter writer, ElementId value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }

        public override ElementId ReadJson(JsonReader reader, Type objectType, ElementId existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : new ElementId(Convert.ToInt64(reader.Value));
        }
    }
}

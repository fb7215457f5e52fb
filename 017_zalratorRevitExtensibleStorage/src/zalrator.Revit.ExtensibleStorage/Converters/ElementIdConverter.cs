/*
 * Converts ElementId-like types to JSON as an object holding the numeric id. It reads them back
 * from a null, numeric string, integer or object token. It relies on ElementIdFactory, whose
 * constructor and property cache is filled by IsValid during CanConvert; Create and GetValue only
 * work for types already cached there.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace zalrator.Revit.ExtensibleStorage.Converters
{
    /// <summary>
    /// A <see cref="JsonConverter"/> for serializing and deserializing <c>ElementId</c> objects.
    /// </summary>
    public class ElementIdConverter : JsonConverter
    {
        private readonly ElementIdFactory elementIdFactory = new ElementIdFactory();

        public override bool CanConvert(Type objectType)
        {
            return elementIdFactory.IsValid(objectType);
        }

        /// <inheritdoc/>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) { return null; }
            if (reader.TokenType == JsonToken.String)
            {
                var idString = reader.Value as string;
                // A string that is blank or not a whole number yields null instead of an
                // exception, so "abc" reads as null.
                if (!elementIdFactory.TryParse(objectType, idString, out var objectValue)) { return null; }
                return objectValue;
            }
            if (reader.TokenType == JsonToken.Integer)
            {
                var idInteger = reader.Value as long?;
                return elementIdFactory.Create(objectType, idInteger);
            }
            if (reader.TokenType == JsonToken.StartObject)
            {
                var jObj = JObject.Load(reader);
                // Either key is accepted, with "Value" preferred; {"IntegerValue": 7} builds an id
                // of 7, while an object with neither key gives null.
                var idInteger = jObj.Value<long?>(ElementIdFactory.ElementIdKey) ??
                    jObj.Value<long?>(ElementIdFactory.ElementIdKeyInteger);
                if (idInteger is null) { return null; }
                return elementIdFactory.Create(objectType, idInteger);
            }
            throw new JsonSerializationException($"Unexpected token type: {reader.TokenType}");
        }

        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
                return;
            }
            // Output is always the object form, so id 42 writes {"Value":42} even when it was read
            // from "42" or a bare 42.
            var serialize = new JObject()
            {
                [ElementIdFactory.ElementIdKey] = elementIdFactory.GetValue(value),
            };
            serialize.WriteTo(writer);
        }
    }
}

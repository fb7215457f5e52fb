/*
 * Writes dictionaries keyed by an ElementId-like type as a JSON object whose property names are
 * the numeric ids, and rebuilds them on read. Each value goes through the surrounding serializer,
 * so other converters still apply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace zalrator.Revit.ExtensibleStorage.Converters
{
    /// <summary>
    /// A <see cref="JsonConverter"/> for serializing and deserializing <c>IDictionary&lt;ElementId, Type&gt;</c> objects.
    /// </summary>
    public class ElementIdDictionaryConverter : JsonConverter
    {
        private ElementIdFactory ElementIdFactory = new ElementIdFactory();

        public override bool CanConvert(Type objectType)
        {
            // Accepts only a generic type with two arguments that implements IDictionary of those
            // same arguments and whose key type IsValid accepts; Dictionary<ElementId, string>
            // qualifies, a non-generic Hashtable does not.
            if (!objectType.IsGenericType) { return false; }
            var genericArguments = objectType.GetGenericArguments();
            if (genericArguments.Length != 2) { return false; }
            var genericType = typeof(IDictionary<,>).MakeGenericType(genericArguments);
            if (!genericType.IsAssignableFrom(objectType)) { return false; }
            var keyType = genericArguments[0];
            return this.ElementIdFactory.IsValid(keyType);
        }

        /// <inheritdoc/>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var genericArguments = objectType.GetGenericArguments();

            var keyType = genericArguments[0];
            var valueType = genericArguments[1];

            if (reader.TokenType == JsonToken.Null) { return null; }

            var jObject = JObject.Load(reader);

            IDictionary dictionary;
            // An interface or abstract target such as IDictionary<ElementId, int> gets a concrete
            // Dictionary of the same key and value types; any other type needs a parameterless
            // constructor and must implement non-generic IDictionary.
            if (objectType.IsInterface || objectType.IsAbstract)
            {
                dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
            }
            else
            {
                dictionary = (IDictionary)Activator.CreateInstance(objectType);
            }

            foreach (JProperty property in jObject.Properties())
            {
                // Unlike the single-id converter, a property name that does not parse as a whole
                // number aborts the whole read with an exception.
                if (!this.ElementIdFactory.TryParse(keyType, property.Name, out var key))
                {
                    throw new JsonSerializationException("Invalid ElementId: " + property.Name );
                }

                var value = serializer.Deserialize(property.Value.CreateReader(), valueType);
                // Two names that parse to the same id, such as "5" and "05", make Add throw for a
                // Dictionary.
                dictionary.Add(key, value);
            }

            return dictionary;
        }

        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IDictionary dictionary = (IDictionary)value;

            writer.WriteStartObject();

            foreach (DictionaryEntry entry in dictionary)
            {
                // Keys become their numeric id text, so id 42 writes the property "42"; a key type
                // not cached by the factory writes "-1".
                writer.WritePropertyName(this.ElementIdFactory.GetValue(entry.Key).ToString());
                serializer.Serialize(writer, entry.Value);
            }

            writer.WriteEndObject();
        }
    }
}

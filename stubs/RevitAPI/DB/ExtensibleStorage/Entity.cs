// Part of the stand-in for Autodesk Revit: extensible storage entities kept on elements (Autodesk.Revit.DB.ExtensibleStorage),
// and their place in the JSON model: "entities": [ { "schema": { "guid", "name", "vendor", "documentation", "read", "write",
// "fields": [ { "name", "container", "type", "key" } ] }, "values": { field: value | [values] | [[key, value]] } } ].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Entity : IDisposable
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema ?? throw new Exceptions.ArgumentNullException("schema"); }

        /// <summary>Null for an entity that is not valid (an element without an entity of the schema gives one).</summary>
        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName) => Get<T>(FieldOf(fieldName));
        public T Get<T>(Field field)
        {
            Check(field, typeof(T));
            if (values.TryGetValue(field.FieldName, out var value)) return (T)Copy(value);
            if (field.ContainerType == ContainerType.Simple) return default;
            return (T)Activator.CreateInstance(field.ContainerType == ContainerType.Array
                ? typeof(List<>).MakeGenericType(field.ValueType)
                : typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
        }

        public void Set<T>(string fieldName, T value) => Set(FieldOf(fieldName), value);
        public void Set<T>(Field field, T value)
        {
            Check(field, typeof(T));
            if (value == null) throw new Exceptions.ArgumentNullException(nameof(value));
            values[field.FieldName] = Copy(value);
        }

        public void Clear(string fieldName) => values.Remove(FieldOf(fieldName).FieldName);

        public void Dispose() { }

        Field FieldOf(string fieldName) => Schema?.GetField(fieldName) ?? throw new Exceptions.ArgumentException($"The schema has no field {fieldName}.");

        void Check(Field field, Type type)
        {
            if (Schema == null) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            if (field == null || field.Schema != Schema) throw new Exceptions.ArgumentException("The field does not belong to the schema of the entity.");
            if (type != field.EntryType) throw new Exceptions.ArgumentException($"The field {field.FieldName} holds {field.EntryType.Name}, not {type.Name}.");
        }

        /// <summary>Containers are copied in and out, as Revit hands out values and not its own storage.</summary>
        static object Copy(object value)
        {
            if (value is IDictionary map)
            {
                var copy = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(map.GetType().GetGenericArguments()));
                foreach (DictionaryEntry entry in map) copy.Add(entry.Key, entry.Value);
                return copy;
            }
            if (value is IList list && !(value is string))
            {
                var elementType = value.GetType().IsArray ? value.GetType().GetElementType() : value.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in list) copy.Add(item);
                return copy;
            }
            return value;
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in values) copy.values[pair.Key] = Copy(pair.Value);
            return copy;
        }

        internal JObject ToJson()
        {
            var json = new JObject();
            foreach (var field in Schema.fields.Where(f => values.ContainsKey(f.FieldName)))
            {
                var value = values[field.FieldName];
                json[field.FieldName] =
                    field.ContainerType == ContainerType.Array ? new JArray(((IList)value).Cast<object>().Select(WriteValue)) :
                    field.ContainerType == ContainerType.Map ? new JArray(((IDictionary)value).Cast<DictionaryEntry>().Select(e => new JArray(WriteValue(e.Key), WriteValue(e.Value)))) :
                    WriteValue(value);
            }
            return json;
        }

        internal static Entity FromJson(Schema schema, JObject json)
        {
            var entity = new Entity(schema);
            foreach (var field in schema.fields.Where(f => json[f.FieldName] != null))
            {
                var token = json[field.FieldName];
                object value;
                if (field.ContainerType == ContainerType.Array)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType));
                    foreach (var item in token) list.Add(ReadValue(field.ValueType, item));
                    value = list;
                }
                else if (field.ContainerType == ContainerType.Map)
                {
                    var map = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
                    foreach (var pair in token) map.Add(ReadValue(field.KeyType, pair[0]), ReadValue(field.ValueType, pair[1]));
                    value = map;
                }
                else value = ReadValue(field.ValueType, token);
                entity.values[field.FieldName] = value;
            }
            return entity;
        }

        static JToken WriteValue(object value) =>
            value is ElementId id ? new JObject { ["id"] = id.Value } : value is XYZ xyz ? JsonModel.WriteXYZ(xyz) : JToken.FromObject(value);

        static object ReadValue(Type type, JToken token) =>
            type == typeof(ElementId) ? new ElementId((long)token["id"]) : type == typeof(XYZ) ? JsonModel.ReadXYZ((JArray)token) : token.ToObject(type);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        public Entity GetEntity(Schema schema) =>
            schema != null && entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Entity();

        public void SetEntity(Entity entity)
        {
            if (entity == null || !entity.IsValid()) throw new Exceptions.ArgumentException("The entity is not valid.");
            PutEntity(entity.SchemaGUID, entity.Copy());
        }

        public bool DeleteEntity(Schema schema)
        {
            if (schema == null || !entities.ContainsKey(schema.GUID)) return false;
            PutEntity(schema.GUID, null);
            return true;
        }

        void PutEntity(Guid guid, Entity entity)
        {
            Document?.EnsureModifiable();
            entities.TryGetValue(guid, out var old);
            if (entity == null) entities.Remove(guid); else entities[guid] = entity;
            Document?.Record(() => { if (old == null) entities.Remove(guid); else entities[guid] = old; });
            Document?.Modified(this);
        }

        /// <summary>The stand-in's own: the element's entities in the JSON model, with their schemas.</summary>
        internal void WriteEntities(JObject json)
        {
            if (entities.Count == 0) return;
            json["entities"] = new JArray(entities.Values.Select(e => new JObject
            {
                ["schema"] = new JObject
                {
                    ["guid"] = e.Schema.GUID.ToString(), ["name"] = e.Schema.SchemaName, ["vendor"] = e.Schema.VendorId,
                    ["documentation"] = e.Schema.Documentation, ["read"] = e.Schema.ReadAccessLevel.ToString(), ["write"] = e.Schema.WriteAccessLevel.ToString(),
                    ["fields"] = new JArray(e.Schema.fields.Select(f => new JObject
                    {
                        ["name"] = f.FieldName, ["container"] = f.ContainerType.ToString(), ["type"] = f.ValueType.FullName, ["key"] = f.KeyType?.FullName,
                    })),
                },
                ["values"] = e.ToJson(),
            }));
        }

        internal void ReadEntities(JObject json)
        {
            foreach (JObject item in json["entities"] ?? new JArray())
            {
                var definition = (JObject)item["schema"];
                var guid = Guid.Parse((string)definition["guid"]);
                var schema = Schema.Lookup(guid) ?? Schema.Register(ReadSchema(guid, definition));
                entities[guid] = Entity.FromJson(schema, (JObject)item["values"]);
            }
        }

        static Schema ReadSchema(Guid guid, JObject json)
        {
            var schema = new Schema(guid)
            {
                SchemaName = (string)json["name"], VendorId = (string)json["vendor"], Documentation = (string)json["documentation"],
                ReadAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)json["read"]),
                WriteAccessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), (string)json["write"]),
            };
            foreach (JObject field in json["fields"])
                schema.fields.Add(new Field(schema, (string)field["name"], (ContainerType)Enum.Parse(typeof(ContainerType), (string)field["container"]),
                    TypeOf((string)field["type"]), field["key"]?.Type == JTokenType.String ? TypeOf((string)field["key"]) : null));
            return schema;
        }

        static Type TypeOf(string name) => Type.GetType(name) ?? typeof(Element).Assembly.GetType(name);
    }
}

// Part of the stand-in for Autodesk Revit: extensible storage schemas (Autodesk.Revit.DB.ExtensibleStorage).
// Schemas are kept for the session by GUID; a model saved with entities carries their schemas (see Entity.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public enum ContainerType { Simple, Array, Map }

    public partial class Schema
    {
        static readonly Dictionary<Guid, Schema> schemas = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();

        internal Schema(Guid guid) { GUID = guid; }

        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public string VendorId { get; internal set; }
        public string Documentation { get; internal set; }
        public AccessLevel ReadAccessLevel { get; internal set; } = AccessLevel.Public;
        public AccessLevel WriteAccessLevel { get; internal set; } = AccessLevel.Public;

        public static Schema Lookup(Guid guid) { lock (schemas) return schemas.TryGetValue(guid, out var schema) ? schema : null; }

        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);

        /// <summary>The stand-in's own: makes the schema known to the session (SchemaBuilder.Finish, model loading).</summary>
        internal static Schema Register(Schema schema)
        {
            lock (schemas)
            {
                if (schemas.ContainsKey(schema.GUID)) throw new Exceptions.ArgumentException($"A schema with GUID {schema.GUID} already exists.");
                return schemas[schema.GUID] = schema;
            }
        }
    }

    public partial class Field
    {
        internal Field(Schema schema, string name, ContainerType containerType, Type valueType, Type keyType = null)
        {
            Schema = schema;
            FieldName = name;
            ContainerType = containerType;
            ValueType = valueType;
            KeyType = keyType;
        }

        public Schema Schema { get; }
        public string FieldName { get; }
        public ContainerType ContainerType { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }

        /// <summary>The type a value of this field has in Entity.Get/Set: T, IList&lt;T&gt; or IDictionary&lt;K, T&gt;.</summary>
        internal Type EntryType =>
            ContainerType == ContainerType.Array ? typeof(IList<>).MakeGenericType(ValueType) :
            ContainerType == ContainerType.Map ? typeof(IDictionary<,>).MakeGenericType(KeyType, ValueType) : ValueType;
    }

    public partial class FieldBuilder
    {
        internal FieldBuilder(Field field) { Field = field; }
        internal Field Field { get; }
    }

    public partial class SchemaBuilder
    {
        readonly Schema schema;

        public SchemaBuilder(Guid guid)
        {
            if (Schema.Lookup(guid) != null) throw new Exceptions.ArgumentException($"A schema with GUID {guid} already exists.");
            schema = new Schema(guid);
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { schema.ReadAccessLevel = level; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { schema.WriteAccessLevel = level; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { schema.VendorId = vendorId; return this; }
        public SchemaBuilder SetDocumentation(string documentation) { schema.Documentation = documentation; return this; }
        public SchemaBuilder SetSchemaName(string name) { schema.SchemaName = name; return this; }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(new Field(schema, fieldName, ContainerType.Simple, fieldType));
        public FieldBuilder AddArrayField(string fieldName, Type fieldType) => Add(new Field(schema, fieldName, ContainerType.Array, fieldType));

        FieldBuilder Add(Field field)
        {
            if (schema.GetField(field.FieldName) != null) throw new Exceptions.ArgumentException($"The schema already has a field {field.FieldName}.");
            schema.fields.Add(field);
            return new FieldBuilder(field);
        }

        public Schema Finish()
        {
            if (string.IsNullOrWhiteSpace(schema.SchemaName)) throw new Exceptions.InvalidOperationException("The schema has no name.");
            return Schema.Register(schema);
        }
    }
}

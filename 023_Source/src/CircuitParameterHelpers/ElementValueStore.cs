/*
 * Stores named double values on a single Revit element through extensible storage, as one
 * string-to-double map field inside a schema that is looked up by GUID and built on first use.
 * ElementValueStore finds the schema, reads or creates the element's entity, and hands map edits
 * to the EntityMapExtensions helpers, which read and write the whole map in millimetres. SetValue
 * and RemoveValue write the entity back with SetEntity, so they need an open transaction on the
 * element's document.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using zalrator.WireInConduit;
using Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    class ElementValueStore
    {
        private Autodesk.Revit.DB.Element Element { get; set; }

        public ElementValueStore(Autodesk.Revit.DB.Element element)
        {
            this.Element = element;
        }

        public bool HasEntity()
        {
            // True only when the element already carries an entity of this schema; the call may
            // still build and register the schema if it is not yet known.
            return this.Element.GetEntity(this.GetEntitySchema()).IsValid();
        }

        public void SetValue(string name, double value)
        {
            Entity entitySchema = this.Element.GetEntity(this.GetEntitySchema());
            // An element without data gets a fresh entity whose map starts empty, so SetMapValue
            // adds the first key.
            if (!entitySchema.IsValid())
                entitySchema = new Entity(this.GetEntitySchema());
            entitySchema.SetMapValue(name, value);
            this.Element.SetEntity(entitySchema);
        }

        public double GetValue(string name)
        {
            // A missing entity or key leaves 0.0, so a stored zero and an absent key read the
            // same.
            double number = 0.0;
            Entity entitySchema = this.Element.GetEntity(this.GetEntitySchema());
            if (entitySchema.IsValid())
                entitySchema.TryGetMapValue(name, out number);
            return number;
        }

        public void RemoveValue(string name)
        {
            Entity entitySchema = this.Element.GetEntity(this.GetEntitySchema());
            if (entitySchema.IsValid())
            {
                // With delete true the key is removed and the 0.0 is ignored; when the element has
                // no entity, nothing is written.
                entitySchema.SetMapValue(name, 0.0, true);
                this.Element.SetEntity(entitySchema);
            }
        }

        public IDictionary<string, double> GetAllValues()
        {
            Entity entitySchema = this.Element.GetEntity(this.GetEntitySchema());
            if (entitySchema.IsValid())
                return entitySchema.GetMap();
            // With no entity, a new empty dictionary is returned instead of null.
            return new Dictionary<string, double>();
        }

        private Schema GetEntitySchema()
        {
            // Lookup finds the schema if it is already registered in this session; otherwise it is
            // built with public read and write access and the single map field, and Finish
            // registers it so later calls find it.
            Schema schema = Schema.Lookup(this.GetEntitySchemaGuid());
            if (schema == null)
            {
                var schemaBuilder = new SchemaBuilder(this.GetEntitySchemaGuid());
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetSchemaName(GetEntitySchemaName());
                schemaBuilder.SetDocumentation(this.GetEntitySchemaDocumentation());
                EntityMapExtensions.AddMapField(schemaBuilder);
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        private Guid GetEntitySchemaGuid()
        {
            return new Guid(StringTable.Text201());
        }

        private String GetEntitySchemaName()
        {
            // The schema name is the runtime type name of this class.
            return this.GetType().Name;
        }

        private String GetEntitySchemaDocumentation()
        {
            return LicenseChecker.GetAppName();
        }
    }

    static class EntityMapExtensions
    {
        static String MapName()
        {
            return StringTable.Text202();
        }

        static Autodesk.Revit.DB.ForgeTypeId MapSpecType()
        {
            return Autodesk.Revit.DB.SpecTypeId.WireDiameter;
        }

        static Autodesk.Revit.DB.ForgeTypeId UnitDefault()
        {
            return Autodesk.Revit.DB.UnitTypeId.Millimeters;
        }

        public static FieldBuilder AddMapField(this SchemaBuilder schemaBuilder)
        {
            // The map is keyed by string with double values and carries the wire-diameter spec,
            // which lets the values be read and written with a unit.
            var fieldBuilder = schemaBuilder.AddMapField(MapName(), typeof(string), typeof(double));
            fieldBuilder.SetSpec(MapSpecType());
            return fieldBuilder;
        }

        public static IDictionary<string, double> GetMap(this Entity entity)
        {
            var field = entity.Schema.GetField(MapName());
            // Values come back converted to millimetres, the same unit SetMapValue writes with.
            return entity.Get<IDictionary<string, double>>(field, UnitDefault());
        }

        public static double GetMapValue(this Entity entity, string key)
        {
            TryGetMapValue(entity, key, out double value);
            return value;
        }

        public static bool TryGetMapValue(this Entity entity, string key, out double value)
        {
            value = 0.0;
            var field = entity.Schema.GetField(MapName());
            var dictionary = entity.Get<IDictionary<string, double>>(field, UnitDefault());
            // False when the map is null or lacks the key; value then stays 0.0.
            return dictionary?.TryGetValue(key, out value) == true;
        }

        public static void SetMapValue(this Entity entity, string key, double value, bool delete = false)
        {
            var dictionary = GetMap(entity);
            if (dictionary == null)
                dictionary = new Dictionary<string, double>();

            // An existing key is removed first, so Add cannot throw on a duplicate, and with
            // delete true the key is simply left out. Example: map {a:2} with SetMapValue(a, 5)
            // becomes {a:5}; with delete true it becomes {}.
            if (dictionary.ContainsKey(key))
                dictionary.Remove(key);

            if (delete == false)
                dictionary.Add(key, value);

            // The whole map is written back on every call, in millimetres.
            entity.Set(MapName(), dictionary, UnitDefault());
        }
    }
}

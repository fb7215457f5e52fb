/*
 * Maintains a test extensible-storage schema with string, double, int and bool map fields, and
 * uses it to attach, remove and log sample data on an element. GetOrCreateSchema is shared by Show
 * and Add, so both work with the same GUID-identified schema, while ShowAllSchema lists every
 * schema loaded in the session. Add writes to the element through SetEntity or DeleteEntity, so it
 * needs an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using System;

namespace zalrator.WireInConduit.Schemas
{
    internal class WireInSchema
    {
        /// <summary>
        /// Stored by the constructor but not read by any member here.
        /// </summary>
        private UIApplication uiapp;

        public WireInSchema(UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }

        /// <summary>
        /// The GUID identifies the schema across sessions and documents; changing it makes entities
        /// written earlier unreadable through this class.
        /// </summary>
        public Guid GetGuid() => new Guid("11111111-11A7-451C-8807-EF137B587C10");

        public string GetName() => $"ScheduleFormatterFlag";

        public string GetDocumentation() => $"ScheduleFormatterFlag";

        private Schema GetOrCreateSchema()
        {
            var guid = GetGuid();
            // Lookup returns null when the schema is not yet in memory, so the builder runs only
            // then; otherwise the registered definition is reused.
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(guid);
                builder.SetReadAccessLevel(AccessLevel.Public);
                builder.SetWriteAccessLevel(AccessLevel.Public);
                builder.SetSchemaName(GetName());
                builder.SetDocumentation(GetDocumentation());

                builder.AddMapFieldString();
                builder.AddMapFieldDouble();
                builder.AddMapFieldInt();
                builder.AddMapFieldBool();

                schema = builder.Finish();
            }
            return schema;
        }

        public void Show(Element element)
        {
            // First logs the field names and value types of every schema that has a valid entity
            // on the element, then the values held under this class's own schema.
            foreach (var guid in element.GetEntitySchemaGuids())
            {
                var schemaSearch = Schema.Lookup(guid);
                if (element.GetEntity(schemaSearch).IsValid())
                {
                    foreach (var field in schemaSearch.ListFields())
                    {
                        Log.WriteLine($"FieldName {field.FieldName} {field.ValueType}");
                    }
                }
            }

            var schema = GetOrCreateSchema();
            var entity = element.GetEntity(schema);
            if (entity.IsValid())
            {
                foreach (var value in entity.GetStrings())
                    Log.WriteLine($"{value.Key} {value.Value}");

                foreach (var value in entity.GetInts())
                    Log.WriteLine($"{value.Key} {value.Value}");

                foreach (var value in entity.GetDoubles())
                    Log.WriteLine($"{value.Key} {value.Value}");

                foreach (var value in entity.GetBools())
                    Log.WriteLine($"{value.Key} {value.Value}");
            }
        }

        public void Add(Element element)
        {
            var schema = GetOrCreateSchema();
            var entity = element.GetEntity(schema);
            // Toggles the data: an element without the entity gets one filled with fixed sample
            // keys, and an element that has it loses it.
            if (!entity.IsValid())
            {
                entity = new Entity(schema);
                entity.SetValue("string", "string string string");
                entity.SetValue("true", true);
                entity.SetValue("false", false);
                entity.SetValue("1", 1);
                entity.SetValue("2", 2);
                entity.SetValue("3", 3);
                entity.SetValue("1.1", 1.1, false);
                element.SetEntity(entity);
                Log.WriteLine($"SetEntity");
            }
            else
            {
                element.DeleteEntity(schema);
                Log.WriteLine($"DeleteEntity");
            }
        }

        public void ShowAllSchema()
        {
            foreach (var item in Schema.ListSchemas())
            {
                Log.WriteLine($"{item.SchemaName} {item.GUID} {item.ListFields().Count}");
            }
        }
    }
}

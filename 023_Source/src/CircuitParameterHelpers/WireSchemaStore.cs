/*
 * Manages a second extensible-storage schema that holds four typed maps (string, double, int,
 * bool), and offers diagnostics around it. CreateSchema looks the schema up by GUID and builds it
 * on first use, and ToggleEntity and LogEntityData both go through it. LogEntityData reports the
 * field names and types of every schema on an element and then the contents of this schema's maps.
 * ToggleEntity attaches a sample entity or deletes the existing one, and LogSchemas lists every
 * schema known to the session.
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
    /// <summary>
    /// Schema
    /// </summary>
    class WireSchemaStore
    {
        private UIApplication m_app;
        public WireSchemaStore(UIApplication app)
        {
            this.m_app = app;
        }

        public Guid GetSchemaGuid()
        {
            return new Guid(StringTable.Text185());
        }
        public String GetSchemaName()
        {
            return StringTable.Text186();
        }
        /// <summary>
        /// Name and documentation come from the same string-table entry.
        /// </summary>
        public String GetSchemaDocumentation()
        {
            return StringTable.Text186();
        }

        private Schema CreateSchema()
        {
            Guid schemaGuid = this.GetSchemaGuid();

            // Lookup returns the registered schema if it exists; only when it returns null is a
            // new schema built and registered by Finish.
            Schema schema = Schema.Lookup(schemaGuid);

            if (schema == null)
            {
                var schemaBuilder = new SchemaBuilder(schemaGuid);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetSchemaName(this.GetSchemaName());
                schemaBuilder.SetDocumentation(this.GetSchemaDocumentation());

                // All four map fields have to be added before Finish, because a finished schema's
                // field list cannot change.
                StorageMapExtensions.AddStringMapField(schemaBuilder);
                StorageMapExtensions.AddDoubleMapField(schemaBuilder);
                StorageMapExtensions.AddIntMapField(schemaBuilder);
                StorageMapExtensions.AddBoolMapField(schemaBuilder);

                schema = schemaBuilder.Finish();
            }

            return schema;
        }

        public void LogEntityData(Autodesk.Revit.DB.Element element)
        {
            Guid[] guids = element.GetEntitySchemaGuids().ToArray();
            foreach (Guid guid in guids)
            {
                // Each schema attached to the element is looked up by its GUID, and fields are
                // logged only for a valid entity, one line per field with its name and value type.
                Schema schema = Schema.Lookup(guid);
                Entity entity = element.GetEntity(schema);
                if (entity.IsValid())
                {
                    foreach (var field in schema.ListFields())
                    {
                        zalrator.WireInConduit.Log.WriteLine(StringTable.Text187() + field.FieldName + StringTable.Text30() + field.ValueType, StringTable.Text188(), StringTable.Text189(), 84);
                    }
                }
            }

            // Calling CreateSchema here makes sure this schema exists even when the element
            // carried none of it; an element without such an entity then logs nothing more.
            Schema entitySchema = this.CreateSchema();
            Entity entity2 = element.GetEntity(entitySchema);
            if (entity2.IsValid())
            {
                // The maps are logged in string, int, double, bool order, one key and value per
                // line.
                foreach (var x in StorageMapExtensions.GetStringMap(entity2))
                {
                    zalrator.WireInConduit.Log.WriteLine(x.Key + StringTable.Text30() + x.Value, StringTable.Text188(), StringTable.Text189(), 96);
                }

                foreach (var x in StorageMapExtensions.GetIntMap(entity2))
                {
                    zalrator.WireInConduit.Log.WriteLine(x.Key + StringTable.Text30() + x.Value, StringTable.Text188(), StringTable.Text189(), 101);
                }

                foreach (var x in StorageMapExtensions.GetDoubleMap(entity2))
                {
                    zalrator.WireInConduit.Log.WriteLine(x.Key + StringTable.Text30() + x.Value, StringTable.Text188(), StringTable.Text189(), 106);
                }

                foreach (var x in StorageMapExtensions.GetBoolMap(entity2))
                {
                    zalrator.WireInConduit.Log.WriteLine(x.Key + StringTable.Text30() + x.Value, StringTable.Text188(), StringTable.Text189(), 111);
                }
            }
        }

        public void ToggleEntity(Autodesk.Revit.DB.Element element)
        {
            Schema entitySchema = this.CreateSchema();
            Entity entity = element.GetEntity(entitySchema);
            // With no entity, a new one gets one string, two bools, three ints and one double
            // before it is attached to the element.
            if (entity.IsValid() == false)
            {
                entity = new Entity(entitySchema);
                StorageMapExtensions.SetStringValue(entity, StringTable.Text190(), StringTable.Text191());
                StorageMapExtensions.SetBoolValue(entity, StringTable.Text192(), true);
                StorageMapExtensions.SetBoolValue(entity, StringTable.Text193(), false);
                StorageMapExtensions.SetIntValue(entity, StringTable.Text194(), 1);
                StorageMapExtensions.SetIntValue(entity, StringTable.Text195(), 2);
                StorageMapExtensions.SetIntValue(entity, StringTable.Text196(), 3);
                StorageMapExtensions.SetDoubleValue(entity, StringTable.Text197(), 1.1, false);
                element.SetEntity(entity);
                zalrator.WireInConduit.Log.WriteLine(StringTable.Text198(), StringTable.Text94(), StringTable.Text189(), 146);
            }
            else
            {
                // With an entity present, the whole entity of this schema is deleted, so repeated
                // calls alternate between attaching the sample data and removing it; both branches
                // change the document and need an open transaction.
                element.DeleteEntity(entitySchema);
                zalrator.WireInConduit.Log.WriteLine(StringTable.Text199(), StringTable.Text94(), StringTable.Text189(), 151);
            }
        }

        public void LogSchemas()
        {
            // ListSchemas returns every schema loaded in the session, not only those used by the
            // current document; each one is logged with its name, GUID and field count.
            IList<Schema> schemas = Schema.ListSchemas();
            foreach (var schema in schemas)
            {
                zalrator.WireInConduit.Log.WriteLine(schema.SchemaName + StringTable.Text30() + schema.GUID + StringTable.Text30() + schema.ListFields().Count, StringTable.Text200(), StringTable.Text189(), 159);
            }
        }
    }
}

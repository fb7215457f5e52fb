/*
 * Stores one value of T per element as JSON text in a Revit extensible storage schema identified
 * by the configured GUID. Load, Save and Reset each resolve the schema, creating it on first use,
 * and then the element's entity for it. Save serializes through the JSON service and writes either
 * one string or a list of string chunks, and Load joins and deserializes them.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage.Utils;
using System.Collections.Generic;
using System;

namespace zalrator.Revit.ExtensibleStorage
{
    /// <inheritdoc cref="IRevitJsonStorage{T}"/>
    public class RevitJsonStorage<T> : IRevitJsonStorage<T>
    {
        /// <summary>
        /// Largest number of characters put into one list item when the field is an array.
        /// </summary>
        private const int REVIT_STRING_MAX = 16_000_000;
        private readonly IJsonService jsonService;
        /// <summary>
        /// Every schema built here has exactly this one string field, and reads and writes look it
        /// up by this name.
        /// </summary>
        private readonly string fieldName = "Storage";
        private readonly RevitSchemaSettings typeSchemaSettings;

        /// <summary>
        /// SchemaGuid of the schema settings.
        /// </summary>
        public Guid SchemaGuid => typeSchemaSettings.SchemaGuid;

        /// <summary>
        /// Whether the mapping should be stored inside an array (Array Entity).
        /// Default: <see langword="false"/>, includes <see cref="SchemaBuilder.AddSimpleField(string, Type)"/>. If the data is large is better to store it as array to prevent a data limit error.
        /// </summary>
        public virtual bool ArrayField { get; internal set; } = false;

        public RevitJsonStorage(Action<RevitSchemaSettings> config, IJsonService jsonService = null)
        {
            this.jsonService = jsonService ?? JsonExtension.JsonService;
            typeSchemaSettings = new RevitSchemaSettings();

            // Runs the caller's configuration once, then rejects an empty GUID or blank name with
            // ArgumentException before any schema can be created.
            ConfigureJsonStorage(config);
        }

        private void ConfigureJsonStorage(Action<RevitSchemaSettings> config)
        {
            Type type = typeof(T);
            config.Invoke(typeSchemaSettings);

            if (Guid.Empty == typeSchemaSettings.SchemaGuid)
            {
                throw new ArgumentException($"Revit Json Storage of type {type.FullName} requires Schema Guid.");
            }

            if (string.IsNullOrWhiteSpace(typeSchemaSettings.SchemaName))
            {
                throw new ArgumentException($"Revit Json Storage of type {type.FullName} requires Schema name.");
            }
        }

        /// <inheritdoc/>
        public T Load(Element element)
        {
            using (Entity entity = GetSchemaEntity(element))
            {
                string content = GetValue(entity);
                return jsonService.Deserialize<T>(content);
            }
        }

        /// <inheritdoc/>
        public void Reset(Element element)
        {
            using (Entity entity = GetSchemaEntity(element))
            {
                // Deletes the whole entity for this schema from the element; the entity fetched
                // above only supplies the schema.
                element.DeleteEntity(entity.Schema);
            }
        }

        /// <inheritdoc/>
        public void Save(Element element, T data)
        {
            using (Entity entity = GetSchemaEntity(element))
            {
                string content = jsonService.Serialize(data);
                // The value is set on the entity first and only attached to the element by
                // SetEntity afterwards; without that call nothing is stored.
                SetValue(entity, content);
                element.SetEntity(entity);
            }
        }

        #region Implementation

        /// <summary>
        /// Set Json Value into Entity
        /// </summary>
        private void SetValue(Entity entity, string json)
        {
            var field = entity.Schema.GetField(fieldName);
            // The branch follows the container type of the schema found at run time, not
            // ArrayField, because a schema that already exists under the GUID keeps the field
            // shape it was created with.
            if (field.ContainerType == ContainerType.Array)
            {
                IList<string> listString = new List<string>();
                int index = REVIT_STRING_MAX;
                var jsonString = json;
                // Splits into pieces of at most the maximum; a 40,000,000-character string gives
                // 16,000,000, 16,000,000 and 8,000,000, while exactly 16,000,000 stays one piece
                // because the test is strictly greater.
                for (; jsonString.Length > index; jsonString = jsonString.Substring(index))
                    listString.Add(jsonString.Substring(0, index));
                listString.Add(jsonString);
                entity.Set(field, listString);
                return;
            }
            entity.Set(field, json);
        }

        /// <summary>
        /// Get Json Value from Entity
        /// </summary>
        private string GetValue(Entity entity)
        {
            var field = entity.Schema.GetField(fieldName);
            if (field.ContainerType == ContainerType.Array)
            {
                var listString = entity.Get<IList<string>>(field);
                // Concatenating the pieces in list order restores the original text unchanged.
                return string.Join(string.Empty, listString);
            }
            return entity.Get<string>(field);
        }
        #endregion

        #region Schema

        private Entity GetSchemaEntity(Element element)
        {
            RevitSchemaSettings schemaSettings = typeSchemaSettings;

            Schema schema = Schema.Lookup(schemaSettings.SchemaGuid);
            if (schema == null) schema = CreateSchema(schemaSettings);
            Entity entity = element.GetEntity(schema);
            // An element without data for this schema returns an entity whose Schema is null, so a
            // fresh empty entity is made for Save to fill.
            if (entity.Schema == null) entity = new Entity(schema);

            return entity;
        }

        private Schema CreateSchema(RevitSchemaSettings schemaSettings)
        {
            var schemaBuilder = new SchemaBuilder(schemaSettings.SchemaGuid);

            // An access level is applied only when its value is a defined member; an unset
            // property holds 0, which is not, so the builder keeps its own setting. Defined values
            // map to Revit's AccessLevel by their numeric value.
            if (Enum.IsDefined(typeof(AccessLevel), schemaSettings.ReadAccessLevel))
            {
                schemaBuilder.SetReadAccessLevel((Autodesk.Revit.DB.ExtensibleStorage.AccessLevel)schemaSettings.ReadAccessLevel.GetHashCode());
            }

            if (Enum.IsDefined(typeof(AccessLevel), schemaSettings.WriteAccessLevel))
            {
                schemaBuilder.SetWriteAccessLevel((Autodesk.Revit.DB.ExtensibleStorage.AccessLevel)schemaSettings.WriteAccessLevel.GetHashCode());
            }

            if (!string.IsNullOrWhiteSpace(schemaSettings.VendorId))
            {
                schemaBuilder.SetVendorId(schemaSettings.VendorId);
            }

            if (!string.IsNullOrWhiteSpace(schemaSettings.SchemaDocumentation))
            {
                schemaBuilder.SetDocumentation(schemaSettings.SchemaDocumentation);
            }

            schemaBuilder.SetSchemaName(schemaSettings.SchemaName);
            // ArrayField is read here, lazily on first use, so a derived type that sets it to true
            // after construction still gets an array field.
            if (ArrayField)
                schemaBuilder.AddArrayField(fieldName, typeof(string));
            else
                schemaBuilder.AddSimpleField(fieldName, typeof(string));

            Schema schema = schemaBuilder.Finish();
            if (schema == null)
                throw new Exception($"Unable to create schema {schemaSettings.SchemaName}: {schemaSettings.SchemaGuid}");

            return schema;
        }
        #endregion
    }
}

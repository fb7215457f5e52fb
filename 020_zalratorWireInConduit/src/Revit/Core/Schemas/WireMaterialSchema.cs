/*
 * Stores a per-element map from wire size name to diameter in extensible storage, through the
 * WireDiameter map field and its millimeter-based helpers in UtilSchemaWireDiameter. Each method
 * fetches the element's entity under the schema from GetSchema. Readers return 0 or an empty
 * dictionary when the element has no entity. Writers store the entity back with SetEntity, which
 * needs an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Schemas
{
    internal class WireMaterialSchema
    {
        private Element Element { get; set; }
        public WireMaterialSchema(Element element)
        {
            Element = element;
        }

        public bool IsValid()
        {
            return Element.GetEntity(GetSchema()).IsValid();
        }

        /// <summary>
        /// Creates the entity on first use; setting a size that already exists replaces its
        /// diameter rather than adding a second key.
        /// </summary>
        public void SetDiameter(string Size, double Diameter)
        {
            var entity = Element.GetEntity(GetSchema());
            if(!entity.IsValid())
            {
                entity = new Entity(GetSchema());
            }

            entity.SetValueWireDiameter(Size, Diameter);
            Element.SetEntity(entity);
        }

        /// <summary>
        /// Returns 0 both when the element has no entity and when the size is not in the map, so a
        /// missing size cannot be told apart from a stored 0.
        /// </summary>
        public double GetDiameter(string Size)
        {
            double value = 0;
            var entity = Element.GetEntity(GetSchema());
            if(entity.IsValid())
                entity.GetValueWireDiameter(Size, out value);

            return value;
        }

        /// <summary>
        /// Does nothing when the element has no entity; a size not in the map leaves the map as it
        /// was.
        /// </summary>
        public void RemoveDiameter(string Size)
        {
            var entity = Element.GetEntity(GetSchema());
            if (entity.IsValid())
            {
                entity.SetValueWireDiameter(Size, 0, remove: true);
                Element.SetEntity(entity);
            }
        }

        public IDictionary<string, double> GetAll()
        {
            var entity = Element.GetEntity(GetSchema());
            if(entity.IsValid())
            {
                return entity.GetWireDiameter();
            }
            return new Dictionary<string, double>();
        }

        private Schema GetSchema()
        {
            var guid = GetGuid();
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(guid);
                builder.SetReadAccessLevel(AccessLevel.Public);
                builder.SetWriteAccessLevel(AccessLevel.Public);
                builder.SetSchemaName(GetName());
                builder.SetDocumentation(GetDocumentation());
                builder.AddMapFieldWireDiameter();
                schema = builder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Fixed GUID under which the stored diameters are found again in saved documents.
        /// </summary>
        private Guid GetGuid() => new Guid("00111111-11A7-451C-8807-EF137B587C10");

        private string GetName() => GetType().Name;

        private string GetDocumentation() => Api.App;
    }
}

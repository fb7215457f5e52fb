using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Schemas
{
    /// <summary>
    /// Extension helpers for a string-to-double map field named WireDiameter, keyed by wire size.
    /// </summary>
    internal static class UtilSchemaWireDiameter
    {
        private static string WireDiameterIdName => $"WireDiameter";
        private static ForgeTypeId WireDiameterIdFieldBuilder => SpecTypeId.WireDiameter;
        private static ForgeTypeId WireDiameterIdDisplayUnitType => UnitTypeId.Millimeters;

        /// <summary>
        /// Add FieldWireDiameter to SchemaBuilder
        /// </summary>
        /// <param name="builder"></param>
        public static FieldBuilder AddMapFieldWireDiameter(this SchemaBuilder builder)
        {
            var mapField = builder.AddMapField(WireDiameterIdName, typeof(String), typeof(double));
            // The spec makes the doubles unit-bearing, so every Get and Set must pass a display
            // unit, which here is millimetres.
            mapField.SetSpec(WireDiameterIdFieldBuilder);
            return mapField;
        }

        /// <summary>
        /// Return the Dictionary with the wire diameter values
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static IDictionary<string, double> GetWireDiameter(this Entity entity)
        {
            var field = entity.Schema.GetField(WireDiameterIdName);
            // Values are converted to millimetres on read, so a value set as 2.5 reads back as
            // 2.5.
            return entity.Get<IDictionary<string, double>>(field, WireDiameterIdDisplayUnitType);
        }

        /// <summary>
        /// Return the Value from a Key
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="fieldName">Wire Size</param>
        /// <returns></returns>
        public static double GetValueWireDiameter(this Entity entity, string fieldName)
        {
            // Returns 0 for a missing key, which cannot be told apart from a stored 0.
            entity.GetValueWireDiameter(fieldName, out double value);

            return value;
        }

        /// <summary>
        /// Out the Value from a Key
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetValueWireDiameter(this Entity entity, string fieldName, out double value)
        {
            value = 0;
            var dictionary = entity.Get<IDictionary<string, double>>(entity.Schema.GetField(WireDiameterIdName), WireDiameterIdDisplayUnitType);
            // False, with value 0, when the map is null or the key is absent.
            return dictionary != null && dictionary.TryGetValue(fieldName, out value);
        }

        /// <summary>
        /// Set the Value to a Key
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="fieldName">Wire Size</param>
        /// <param name="value"></param>
        /// <param name="remove"></param>
        public static void SetValueWireDiameter(this Entity entity, string fieldName, double value, bool remove = false)
        {
            var dictionary = entity.GetWireDiameter();
            if (dictionary == null)
                dictionary = new Dictionary<string, double>();

            // Removes and then re-adds, so an existing size is overwritten instead of Add throwing
            // on a duplicate key.
            if (dictionary.ContainsKey(fieldName))
                dictionary.Remove(fieldName);

            if (!remove)
                dictionary.Add(fieldName, value);

            // This updates only the entity. The caller must pass it to Element.SetEntity to store
            // it.
            entity.Set<IDictionary<string, double>>(WireDiameterIdName, dictionary, WireDiameterIdDisplayUnitType);
        }
    }
}

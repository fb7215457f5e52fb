/*
 * Reads and writes four string-keyed maps in Revit extensible storage, one each for string,
 * double, int and bool values, with field names taken from StringTable. The Add*MapField methods
 * declare the fields while a schema is being built. The other methods find those fields by the
 * same names on an entity of that schema. Each setter reads the whole map, replaces or removes one
 * key, and writes the whole map back with entity.Set. Getters fall back to a default when the map
 * is null or the key is absent.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using Resources;

namespace CircuitParameterHelpers
{
    internal static class StorageMapExtensions
    {
        public static FieldBuilder AddStringMapField(this SchemaBuilder SchemaBuilder)
        {
            // This field name must stay identical to the one that GetStringMap, TryGetStringValue
            // and SetStringValue use to look the field up.
            return SchemaBuilder.AddMapField(StringTable.StringAt643(), typeof(string), typeof(string));
        }

        public static IDictionary<string, string> GetStringMap(this Entity entity)
        {
            var field = entity.Schema.GetField(StringTable.StringAt643());
            return entity.Get<IDictionary<string, string>>(field);
        }

        public static string GetStringValue(this Entity entity, string key)
        {
            TryGetStringValue(entity, key, out var value);
            return value;
        }

        public static bool TryGetStringValue(this Entity entity, string key, out string value)
        {
            value = StringTable.Text9();
            var data = entity.Get<IDictionary<string, string>>(entity.Schema.GetField(StringTable.StringAt643()));
            // Dictionary.TryGetValue overwrites value with null when the key is absent. So the
            // StringTable.Text9() default set above survives only when the map itself is null.
            return data != null && data.TryGetValue(key, out value);
        }

        /// <summary>
        /// The key is removed and re-added so that any old value is replaced. Passing null as value
        /// deletes the key instead.
        /// </summary>
        public static void SetStringValue(this Entity entity, string key, string value)
        {
            var data = GetStringMap(entity);

            if (data == null)
                data = new Dictionary<string, string>();

            if (data.ContainsKey(key))
            {
                data.Remove(key);
            }

            if (value != null)
                data.Add(key, value);
            entity.Set(StringTable.StringAt643(), data);
        }

        public static FieldBuilder AddDoubleMapField(this SchemaBuilder SchemaBuilder)
        {
            // Unlike the other maps, this field gets the Custom spec, and every read and write of
            // it below passes UnitTypeId.Custom to match.
            var fieldBuilder = SchemaBuilder.AddMapField(DoubleMapFieldName, typeof(string), typeof(double));
            fieldBuilder.SetSpec(DoubleMapSpec);
            return fieldBuilder;
        }

        private static string DoubleMapFieldName => StringTable.StringAt644();

        private static ForgeTypeId DoubleMapSpec => SpecTypeId.Custom;

        public static IDictionary<string, double> GetDoubleMap(this Entity entity)
        {
            var field = entity.Schema.GetField(DoubleMapFieldName);
            return entity.Get<IDictionary<string, double>>(field, DoubleMapUnit);
        }

        private static ForgeTypeId DoubleMapUnit => UnitTypeId.Custom;

        public static double GetDoubleValue(this Entity entity, string key)
        {
            TryGetDoubleValue(entity, key, out var value);
            return value;
        }

        public static bool TryGetDoubleValue(this Entity entity, string key, out double value)
        {
            value = 0;
            var data = entity.Get<IDictionary<string, double>>(entity.Schema.GetField(DoubleMapFieldName), DoubleMapUnit);
            // On an absent key, TryGetValue leaves value at 0, the same as the initial default.
            // GetDoubleValue therefore returns 0 both for an absent key and for a stored 0.
            return data != null && data.TryGetValue(key, out value);
        }

        /// <summary>
        /// With remove set to true, the key is deleted and value is ignored. The int and bool
        /// setters have no such option and always store the value.
        /// </summary>
        public static void SetDoubleValue(this Entity entity, string key, double value, bool remove = false)
        {
            var data = GetDoubleMap(entity);

            if (data == null)
                data = new Dictionary<string, double>();

            if (data.ContainsKey(key))
            {
                data.Remove(key);
            }
            if (!remove)
                data.Add(key, value);
            entity.Set(DoubleMapFieldName, data, DoubleMapUnit);
        }

        public static FieldBuilder AddIntMapField(this SchemaBuilder SchemaBuilder)
        {
            return SchemaBuilder.AddMapField(StringTable.StringAt645(), typeof(string), typeof(int));
        }

        public static IDictionary<string, int> GetIntMap(this Entity entity)
        {
            var field = entity.Schema.GetField(StringTable.StringAt645());
            return entity.Get<IDictionary<string, int>>(field);
        }

        public static int GetIntValue(this Entity entity, string key)
        {
            TryGetIntValue(entity, key, out var value);
            return value;
        }

        public static bool TryGetIntValue(this Entity entity, string key, out int value)
        {
            value = 0;
            var data = entity.Get<IDictionary<string, int>>(entity.Schema.GetField(StringTable.StringAt645()));
            return data != null && data.TryGetValue(key, out value);
        }

        public static void SetIntValue(this Entity entity, string key, int value)
        {
            var data = GetIntMap(entity);

            if (data == null)
                data = new Dictionary<string, int>();

            if (data.ContainsKey(key))
            {
                data.Remove(key);
            }

            data.Add(key, value);
            entity.Set(StringTable.StringAt645(), data);
        }

        public static FieldBuilder AddBoolMapField(this SchemaBuilder SchemaBuilder)
        {
            return SchemaBuilder.AddMapField(StringTable.StringAt646(), typeof(string), typeof(bool));
        }

        public static IDictionary<string, bool> GetBoolMap(this Entity entity)
        {
            var field = entity.Schema.GetField(StringTable.StringAt646());
            return entity.Get<IDictionary<string, bool>>(field);
        }

        public static bool GetBoolValue(this Entity entity, string key)
        {
            TryGetBoolValue(entity, key, out var value);
            return value;
        }

        public static bool TryGetBoolValue(this Entity entity, string key, out bool value)
        {
            value = false;
            var data = entity.Get<IDictionary<string, bool>>(entity.Schema.GetField(StringTable.StringAt646()));
            // An absent key and a stored false both make GetBoolValue return false; only
            // TryGetBoolValue tells them apart.
            return data != null && data.TryGetValue(key, out value);
        }

        public static void SetBoolValue(this Entity entity, string key, bool value)
        {
            var data = GetBoolMap(entity);

            if (data == null)
                data = new Dictionary<string, bool>();

            if (data.ContainsKey(key))
            {
                data.Remove(key);
            }

            data.Add(key, value);
            entity.Set(StringTable.StringAt646(), data);
        }
    }
}

/*
 * Builds a name-to-value map by reflection from the public static properties of a type and of its
 * public nested types, one level deep, casting each value to T. Nested entries are keyed
 * "Nested.Property" and added first, then the type's own properties by bare name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Shared functions.
    /// </summary>
    internal static class SharedUtils
    {
        /// <summary>
        /// Get Properties values.
        /// </summary>
        /// <typeparam name="T">value type</typeparam>
        /// <param name="type">Type to get Properties values</param>
        internal static Dictionary<string, T> GetPropertiesValues<T>(Type type)
        {
            Dictionary<string, T> ret = new Dictionary<string, T>();

            var subTypes = type.GetNestedTypes();
            foreach (var subType in subTypes)
            {
                // GetValue(null, null) needs no instance because only static properties are
                // selected; a value not convertible to T throws InvalidCastException.
                subType.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .ToDictionary(
                    f => subType.Name + "." + f.Name,
                    f => (T)f.GetValue(null, null))
                    .ToList()
                    .ForEach(x => ret.Add(x.Key, x.Value));
            }

            // Keys here carry no dot, so they cannot clash with the nested keys above.
            type.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .ToDictionary(
                    f => f.Name,
                    f => (T)f.GetValue(null, null))
                    .ToList()
                    .ForEach(x => ret.Add(x.Key, x.Value));

            return ret;
        }
    }
}

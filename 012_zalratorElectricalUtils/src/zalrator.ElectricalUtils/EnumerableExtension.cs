using System;
using System.Collections.Generic;

namespace zalrator.ElectricalUtils
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// The elements with distinct keys, in order (the first of each key).
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (keys.Add(keySelector(element)))
                    yield return element;
            }
        }
    }
}

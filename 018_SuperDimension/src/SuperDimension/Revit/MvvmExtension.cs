/*
 * Sorts an ObservableCollection in place. It sorts a copy, then moves items into their new
 * positions, so bound views see Move notifications rather than a rebuilt list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace zalrator.Revit.Mvvm
{
    /// <summary>
    /// MvvmExtension
    /// </summary>
    public static class MvvmExtension
    {
        /// <summary>
        /// Sort ObservableCollection
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);
            Move(collection, sortableList);
        }
        /// <summary>
        /// OrderBy ObservableCollection
        /// </summary>
        public static void OrderBy<TSource, TKey>(this ObservableCollection<TSource> collection, Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            // OrderBy is stable, so items with equal keys keep their current relative order.
            sortableList = sortableList.OrderBy(keySelector).ToList();
            Move(collection, sortableList);
        }
        /// <summary>
        /// OrderByDescending ObservableCollection
        /// </summary>
        public static void OrderByDescending<TSource, TKey>(this ObservableCollection<TSource> collection, Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            sortableList = sortableList.OrderByDescending(keySelector).ToList();
            Move(collection, sortableList);
        }

        private static void Move<T>(this ObservableCollection<T> collection, List<T> sortableList)
        {
            for (var i = 0; i < sortableList.Count; i++)
            {
                // Places sortableList[i] at position i, after which earlier positions are final.
                // For [c,a,b] sorted to [a,b,c]: i=0 moves index 1 to 0, giving [a,c,b]; i=1 moves
                // index 2 to 1, giving [a,b,c]; i=2 moves nothing.
                collection.Move(collection.IndexOf(sortableList[i]), i);
            }
        }
    }
}

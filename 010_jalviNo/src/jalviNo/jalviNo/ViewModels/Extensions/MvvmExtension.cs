/*
 * Keeps an ObservableCollection in step with new data and reorders it in place. The Update
 * overloads add missing items, remove items no longer present and run an update action on the
 * stored instance, matching items by their equality. The sort helpers compute a sorted copy and
 * then replay it as Move calls, so the same item instances stay in the collection while it is
 * reordered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace jalviNo.ViewModels.Extensions
{

    public static class MvvmExtension
    {
        public static TElement Update<T, TElement>(this ObservableCollection<T> collection, TElement element, Action<TElement> actionUpdate = null)
            where TElement : T
        {
            // IndexOf uses Equals, so an equal but different instance counts as already present.
            var index = collection.IndexOf(element);
            if (index == -1)
            {
                collection.Add(element);
            }
            else
            {
                // The stored instance replaces the argument, so the action updates the item in the
                // list and the caller gets that item back.
                element = (TElement)collection[index];
            }
            actionUpdate?.Invoke(element);
            return element;
        }

        public static ObservableCollection<TElement> Update<TElement>(this ObservableCollection<TElement> collection, IEnumerable<TElement> elements, Action<TElement> actionUpdate = null)
        {
            // Except uses default equality; ToList takes a snapshot so the collection is not
            // changed while enumerated.
            foreach (var item in collection.Except(elements).ToList())
            {
                collection.Remove(item);
            }

            foreach (var item in elements)
            {
                collection.Update(item, actionUpdate);
            }

            return collection;
        }

        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            collection.Move(sortableList);
        }

        public static void ObservableOrderBy<TSource, TKey>(this ObservableCollection<TSource> collection, Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            sortableList = sortableList.OrderBy(keySelector).ToList();
            collection.Move(sortableList);
        }

        public static void ObservableOrderByDescending<TSource, TKey>(this ObservableCollection<TSource> collection, Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            sortableList = sortableList.OrderByDescending(keySelector).ToList();
            collection.Move(sortableList);
        }

        static void Move<T>(this ObservableCollection<T> collection, List<T> sortableList)
        {
            // Puts each item at its target index in turn, so earlier slots are final. Example: [C,
            // A, B] sorted to [A, B, C] moves A from 1 to 0, giving [A, C, B], then B from 2 to 1,
            // and C is already at 2.
            for (int i = 0; i < sortableList.Count; i++)
            {
                var oldIndex = collection.IndexOf(sortableList[i]);
                if (oldIndex != i)
                {
                    collection.Move(oldIndex, i);
                }
            }
        }
    }
}

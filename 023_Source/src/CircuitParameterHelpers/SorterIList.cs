using System;
using System.Collections;
using System.Collections.Generic;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Implements the IList&lt;T&gt; interface keeping the items sorted with the given comparer.
    /// New items are added at the position given by a linear search with the comparer.
    /// </summary>
    /// <typeparam name="T0">The type of items stored in the collection.</typeparam>
    internal class SortedCollection<T0> : IList<T0>
    {

        #region Fields

        private readonly IComparer<T0> comparer;

        private readonly List<T0> list;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SortedCollection{T0}"/> class that is empty.
        /// </summary>
        /// <param name="comparer">A comparer element.</param>
        public SortedCollection(IComparer<T0> comparer)
        {
            this.list = new List<T0>();
            // A comparer is required because every add, search and remove goes through it.
            this.comparer = comparer ?? throw new ArgumentNullException(Resources.StringTable.Text12());
        }

        #endregion

        /// <summary>
        /// Returns the offset of item in the sorted list.
        /// </summary>
        /// <param name="item">Item to retrieve offset for.</param>
        public int IndexOf(T0 item)
        {
            // Linear scan that stops at the first item greater than item, so it relies on the list
            // staying sorted. It returns the first comparer-equal index, otherwise the complement
            // of the insertion point, as List.BinarySearch does. Example: in 1,3,5 searching 4
            // returns ~2 (-3) and searching 9 returns ~3.
            if (Count == 0)
                return -1;
            for (int i = 0; i < Count; i++)
            {
                T0 listItem = this[i];

                int result = comparer.Compare(item, listItem);
                if (result == 0)
                    return i;
                else if (result < 0)
                    //return index closest to where value ~should~ be
                    return ~i;
            }

            return ~Count;
        }

        /// <summary>
        /// Inserts the item at the given index.
        /// </summary>
        public void Insert(int index, T0 item)
        {
            // Insert and RemoveAt bypass the comparer; pass only positions that keep the order,
            // such as those from IndexOf.
            list.Insert(index, item);
        }

        /// <summary>
        /// Removes item at given position.
        /// </summary>
        /// <param name="index">Offset to remove at. This has to be retrieved with IndexOf operator.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Gets the item at the given index. Setting is not supported.
        /// </summary>
        /// <param name="index">Index of the item to get.</param>
        public T0 this[int index]
        {
            get { return list[index]; }
            // Assignment is refused because it could break the sort order.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Adds an item to the collection in its correct sort order.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void Add(T0 item)
        {
            // For a duplicate IndexOf gives the first equal index, so the new item goes before
            // existing equal items.
            int offset = IndexOf(item);

            if (offset < 0)
                offset = ~offset;

            list.Insert(offset, item);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Checks whether the item is in the collection.
        /// </summary>
        /// <param name="item">Item to search for.</param>
        /// <returns>True if collection contains given item, false otherwise.</returns>
        public bool Contains(T0 item)
        {
            // Membership is comparer equality, not Equals, so any item comparing as 0 counts.
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Copies the collection.
        /// </summary>
        /// <param name="array">Array to copy to.</param>
        /// <param name="arrayIndex">Offset to copy from.</param>
        public void CopyTo(T0[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the count of elements in the collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Returns false.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the given item.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>True if item has been removed, false otherwise.</returns>
        public bool Remove(T0 item)
        {
            // Removes only the first comparer-equal item.
            int offset = IndexOf(item);

            if (offset < 0)
                return false;

            RemoveAt(offset);

            return true;
        }

        /// <summary>
        /// Gets the enumerator of the collection.
        /// </summary>
        /// <returns>Enumerator of the collection.</returns>
        public IEnumerator<T0> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator of the collection.
        /// </summary>
        /// <returns>Enumerator of the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}

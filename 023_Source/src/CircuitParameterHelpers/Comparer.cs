using System.Collections.Generic;
using System;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Default Comparer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class ToStringComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Compare two objects.
        /// </summary>
        /// <param name="x">First object</param>
        /// <param name="y">Second object</param>
        /// <returns></returns>
        public int Compare(T x, T y)
        {
            // Null sorts before any non-null value, and two nulls compare equal.
            if (x == null)
            {
                if (y != null)
                    return -1;
                else
                    return 0;
            }

            if (y == null)
                return 1;

            // Orders by ToString text using culture-sensitive string comparison, so distinct
            // values with the same text compare equal.
            return x.ToString().CompareTo(y.ToString());
        }
    }
}

/*
 * Adapts a two-argument comparison delegate to IComparer, so a sorted collection can order items
 * by any supplied function.
 */
using System.Collections.Generic;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Comparer
    /// </summary>
    /// <typeparam name="T0"></typeparam>
    internal class DelegateComparer<T0> : IComparer<T0>
    {
        private readonly System.Func<T0, T0, int> compareFunction;

        internal DelegateComparer(System.Func<T0, T0, int> compareFunction)
        {
            this.compareFunction = compareFunction;
        }

        public int Compare(T0 x, T0 y)
        {
            // A null delegate makes every pair compare as equal and return 0.
            return compareFunction?.Invoke(x, y) ?? 0;
        }
    }
}

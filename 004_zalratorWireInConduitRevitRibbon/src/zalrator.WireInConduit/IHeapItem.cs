using System;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Item of a <see cref="Heap{T}"/>: keeps its index in the heap and compares its priority (greater is first)
    /// </summary>
    public interface IHeapItem<T> : IComparable<T>
    {
        int HeapIndex { get; set; }
    }
}

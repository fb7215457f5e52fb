using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions;

/// <summary>
/// ElementSet extensions.
/// </summary>
internal static class UtilElementSet
{
    /// <summary>
    /// Get <see cref="List{T}"/> with <see cref="Element"/> from <paramref name="elementSet"/>.
    /// </summary>
    /// <param name="elementSet">ElementSet.</param>
    /// <returns>List</returns>
    public static List<Element> GetElements(this ElementSet elementSet)
    {
        var list = new List<Element>();
        ElementSetIterator elementSetIterator = elementSet.ForwardIterator();
        // Reset puts the iterator before the first item, so the first MoveNext lands on it.
        elementSetIterator.Reset();
        while (elementSetIterator.MoveNext())
        {
            // Items that are not Elements are skipped.
            if (elementSetIterator.Current is Element element)
            {
                list.Add(element);
            }
        }
        return list;
    }

    /// <summary>
    /// Add <see cref="IEnumerable{Element}"/> in <paramref name="elementSet"/>.
    /// </summary>
    /// <param name="elementSet">ElementSet.</param>
    /// <param name="elements">Enumerable.</param>
    public static bool AddRange(this ElementSet elementSet, List<Element> elements)
    {
        var vOut = false;
        foreach (var element in elements)
        {
            vOut = elementSet.Insert(element);
        }
        return vOut;
    }

}

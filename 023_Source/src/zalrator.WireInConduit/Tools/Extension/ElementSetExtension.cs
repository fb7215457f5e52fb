using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace App.ConnectorTools
{
    internal static class ElementSetExtensions
    {
        /// <summary>
        /// Converts an element set to a list of elements.
        /// </summary>
        /// <param name="elementSet">The element set to convert.</param>
        /// <returns>A list of elements.</returns>
        public static List<Element> ToElementList(this ElementSet elementSet)
        {
            List<Element> elements = new List<Element>();
            // The iterator is reset so MoveNext starts before the first member. Current is read
            // only after MoveNext returns true.
            ElementSetIterator iterator = elementSet.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                // Members that are not an Element are skipped, so the list can be shorter than the
                // set. An empty set gives an empty list.
                Element element = iterator.Current as Element;
                if (element != null)
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Inserts the elements from a list into the specified element set.
        /// </summary>
        /// <param name="elementSet">The element set to insert the elements into.</param>
        /// <param name="list">The list of elements to insert into the element set.</param>
        /// <returns>The result of inserting the last element of the list; false if the list is empty.</returns>
        public static bool InsertElements(this ElementSet elementSet, List<Element> list)
        {
            bool inserted = false;
            foreach (Element element in list)
            {
                // Each result overwrites the previous one, so a false from an earlier element is
                // not reported.
                inserted = elementSet.Insert(element);
            }
            return inserted;
        }
    }
}

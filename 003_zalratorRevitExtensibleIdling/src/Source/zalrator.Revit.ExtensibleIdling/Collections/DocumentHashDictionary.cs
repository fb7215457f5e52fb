using Autodesk.Revit.DB;
using System.Collections;
using System.Collections.Generic;

namespace zalrator.Revit.ExtensibleIdling.Collections
{
    /// <summary>
    /// Element ids kept for each document, by the document's hash code.
    /// </summary>
    public class DocumentHashDictionary : IEnumerable<KeyValuePair<int, List<ElementId>>>
    {
        private readonly Dictionary<int, List<ElementId>> dictionary = new Dictionary<int, List<ElementId>>();

        public bool TryGetValue(Document document, out List<ElementId> value)
        {
            return dictionary.TryGetValue(document.GetHashCode(), out value);
        }

        public void Add(Document document, List<ElementId> value)
        {
            dictionary.Add(document.GetHashCode(), value);
        }

        public bool Remove(Document document)
        {
            return dictionary.Remove(document.GetHashCode());
        }

        public IEnumerator<KeyValuePair<int, List<ElementId>>> GetEnumerator() => dictionary.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

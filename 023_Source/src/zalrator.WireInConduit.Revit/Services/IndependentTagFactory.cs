/*
 * Keeps an in-memory index from element ids to the independent tags attached to them, so tags can
 * be found without collecting them again. Start rebuilds the index from the base class's
 * SelectDictionary for one view and set of family names. After that, Add and Remove keep it in
 * step with tags the caller creates or deletes. Element overloads turn the element into its key
 * with GetElementRunId and then use the id overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public class IndependentTagFactory : IndependentTagService
    {
        private readonly Dictionary<ElementId, List<IndependentTag>> dictionary;
        public IndependentTagFactory()
        {
            dictionary = new Dictionary<ElementId, List<IndependentTag>>();
        }

        public void Start(Document document, View view, string familyName)
        {
            Start(document, view, new List<string>() { familyName });
        }

        public void Start(Document document, View view, List<string> familyName)
        {
            Clear();
            foreach (var independentTag in SelectDictionary(document, view, familyName))
            {
                dictionary.Add(independentTag.Key, independentTag.Value);
            }
        }

        public void Clear()
        {
            dictionary.Clear();
        }

        public void Add(Element element, IndependentTag value)
        {
            var key = GetElementRunId(element);
            Add(key, value);
        }

        public void Add(ElementId key, IndependentTag value)
        {
            // A tag already in the list is ignored, so each key's list holds distinct tags.
            if (dictionary.ContainsKey(key))
            {
                var listElement = dictionary[key];
                if (!listElement.Contains(value))
                {
                    listElement.Add(value);
                    return;
                }
            }
            else
            {
                var listElement = new List<IndependentTag>();
                listElement.Add(value);
                dictionary.Add(key, listElement);
            }
        }

        public List<IndependentTag> Get(Element element)
        {
            var key = GetElementRunId(element);
            return Get(key);
        }

        public List<IndependentTag> Get(View view, Element element)
        {
            var key = GetElementRunId(element);
            return Get(view, key);
        }

        public List<IndependentTag> Get(ElementId key)
        {
            // An unknown key gets a fresh empty list that is not stored. A known key returns the
            // stored list itself, so changing it changes the index.
            List<IndependentTag> listElement = new List<IndependentTag>();
            if (dictionary.ContainsKey(key))
            {
                listElement = dictionary[key];
            }
            return listElement;
        }

        public List<IndependentTag> Get(View view, ElementId key)
        {
            // Keeps only tags whose owner view is the given view, in a new list.
            return Get(key).Where(e => e.OwnerViewId == view.Id).ToList();
        }

        public void Remove(Element element, IndependentTag value)
        {
            var key = GetElementRunId(element);
            Remove(key, value);
        }

        public void Remove(ElementId key, IndependentTag value)
        {
            if (dictionary.ContainsKey(key))
            {
                var listElement = dictionary[key];
                if (listElement.Contains(value))
                {
                    // A key whose last tag is removed keeps an empty list in the index.
                    listElement.Remove(value);
                }
            }
        }

        public Dictionary<ElementId, List<IndependentTag>> GetAll()
        {
            // Returns the live dictionary, not a copy.
            return dictionary;
        }
    }
}

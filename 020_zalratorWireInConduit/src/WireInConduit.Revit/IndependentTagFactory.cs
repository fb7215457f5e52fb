/*
 * Caches independent tags grouped under an element id: Start loads them in bulk, then Add and
 * Remove keep the cache in step. The Element overloads turn an element into its key with
 * GetElementRunId and forward to the ElementId overloads, so both paths share one dictionary.
 * Start empties the dictionary and then copies in every pair that SelectDictionary returns for the
 * document, view and family names.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class IndependentTagFactory : IndependentTagService
    {
        /// <summary>
        /// Maps each key to its tag list. Add never appends a tag that is already in the list.
        /// </summary>
        readonly Dictionary<ElementId, List<IndependentTag>> internalDictionary;

        public IndependentTagFactory()
        {
            internalDictionary = new Dictionary<ElementId, List<IndependentTag>>();
        }

        public void Start(Document document, View view, string familyName)
        {
            this.Start(document, view, new List<string> { familyName });
        }

        public void Start(Document document, View view, List<string> familyName)
        {
            // Clearing first lets Start run again without Dictionary.Add throwing on keys left
            // from an earlier load.
            this.Clear();
            var currentDictionary = this.SelectDictionary(document, view, familyName);
            foreach (var key in currentDictionary)
            {
                internalDictionary.Add(key.Key, key.Value);
            }
        }

        public void Clear()
        {
            internalDictionary.Clear();
        }

        public void Add(Element element, IndependentTag value)
        {
            var key = GetElementRunId(element);
            Add(key, value);
        }

        public void Add(ElementId key, IndependentTag value)
        {
            if (internalDictionary.ContainsKey(key))
            {
                var dictionaryValue = internalDictionary[key];
                if (!dictionaryValue.Contains(value))
                {
                    dictionaryValue.Add(value);
                }
            }
            else
            {
                List<IndependentTag> independentTags = new List<IndependentTag>();
                independentTags.Add(value);
                internalDictionary.Add(key, independentTags);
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

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller who changes it changes the
        /// cache. An unknown key gives a fresh empty list that is not stored.
        /// </summary>
        public List<IndependentTag> Get(ElementId key)
        {
            var list = new List<IndependentTag>();
            if (internalDictionary.ContainsKey(key))
            {
                list = internalDictionary[key];
            }
            return list;
        }

        public List<IndependentTag> Get(View view, ElementId key)
        {
            // Filters by OwnerViewId: with tags owned by views 5 and 7 and a view.Id of 5, only
            // the first tag is returned, in a new list.
            return Get(key).Where(e => e.OwnerViewId == view.Id).ToList();
        }

        public void Remove(Element element, IndependentTag value)
        {
            var key = GetElementRunId(element);
            Remove(key, value);
        }

        /// <summary>
        /// When the last tag for a key is removed, the key stays in the dictionary with an empty
        /// list.
        /// </summary>
        public void Remove(ElementId key, IndependentTag value)
        {
            if (internalDictionary.ContainsKey(key))
            {
                var independentTags = internalDictionary[key];
                if (independentTags.Contains(value))
                {
                    independentTags.Remove(value);
                }
            }
        }

        /// <summary>
        /// Exposes the live dictionary, so edits made through it bypass Add's duplicate check.
        /// </summary>
        public Dictionary<ElementId, List<IndependentTag>> GetAll()
        {
            return internalDictionary;
        }
    }
}

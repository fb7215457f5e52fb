/*
 * Finds independent tags of one category whose family name is in a given list and that
 * StorageTagFinderService does not report, then groups them by the run id of their host, by owner
 * view, or by host id within one view. CollectorIndependentTag keeps one static dictionary of
 * these groups, filled by Start and then changed by Add and Remove. Remove and Add also hand a tag
 * head position from one tag to another: Remove records the position of a removed tag, and the
 * next Add moves the added tag there in its own transaction and then forgets the position. All of
 * this state is static, so every caller shares it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static class UtilElectricalTag
    {
        /// <summary>
        /// The query is deferred, so the collector and both filters run each time the result is
        /// enumerated, using the one StorageTagFinderService created for this call.
        /// </summary>
        private static IEnumerable<IndependentTag> Select(this Document doc, BuiltInCategory familyCategory, List<string> familyNames)
        {
            var elementStorageFinderService = new StorageTagFinderService();
            var collectorTags = new FilteredElementCollector(doc)
                .OfClass(typeof(IndependentTag))
                .OfCategory(familyCategory)
                .Cast<IndependentTag>()
                .Where(e => familyNames.Contains(e.GetFamilyName()))
                .Where(e => !elementStorageFinderService.Contain(e));
            return collectorTags;
        }

        internal static Dictionary<ElementId, List<IndependentTag>> GetIndependentTagDictionaryHostRunId(this Document doc, BuiltInCategory familyCategory, List<string> familyNames)
        {
            // Tags whose host element is null are put under InvalidElementId, so all unhosted tags
            // share one group instead of being dropped.
            var result = Select(doc, familyCategory, familyNames)
                .GroupBy(f => f.GetHostElement()?.GetElementRunId() ?? ElementId.InvalidElementId)
                .ToDictionary(f => f.Key, f => f.ToList());
            return result;
        }

        public static class CollectorIndependentTag
        {
            private static IndependentTagService independentTagService = new IndependentTagService();
            private static Dictionary<ElementId, List<IndependentTag>> internalDictionary = new Dictionary<ElementId, List<IndependentTag>>();

            /// <summary>
            /// Add value
            /// </summary>
            public static void Add(Element element, IndependentTag value)
            {
                Add(element.GetElementRunId(), value);
            }

            /// <summary>
            /// Add value
            /// </summary>
            public static void Add(ElementId key, IndependentTag value)
            {
                // This runs before the dictionary is updated, so a position recorded by an earlier
                // Remove is applied to this tag whether or not the tag is already in the list.
                TransactionXYZ(value);
                if (internalDictionary.ContainsKey(key))
                {
                    var list = internalDictionary[key];
                    // Each tag is kept at most once per key, but a repeated Add still moves the
                    // tag through TransactionXYZ above.
                    if (!list.Contains(value))
                    {
                        list.Add(value);
                    }
                }
                else
                {
                    var list = new List<IndependentTag>();
                    list.Add(value);
                    internalDictionary.Add(key, list);
                }
            }

            /// <summary>
            /// Get List of ElementId
            /// </summary>
            public static List<ElementId> Get()
            {
                return internalDictionary.Keys.ToList();
            }

            /// <summary>
            /// Get List of IndependentTag
            /// </summary>
            public static List<IndependentTag> Get(Element element)
            {
                return Get(element.GetElementRunId());
            }

            /// <summary>
            /// Get List of IndependentTag - Where the IndependentTag ownerViewId is view.Id
            /// </summary>
            public static List<IndependentTag> Get(View view, Element element)
            {
                var elementId = element.GetElementRunId();
                return Get(view, elementId);
            }

            /// <summary>
            /// Get List of IndependentTag
            /// </summary>
            public static List<IndependentTag> Get(ElementId key)
            {
                List<IndependentTag> indeendentTags = new List<IndependentTag>();
                if (internalDictionary.ContainsKey(key))
                {
                    // When the key exists, the dictionary's own list is returned, so changes a
                    // caller makes to it change the cache. A missing key gives a new empty list
                    // that is not stored.
                    indeendentTags = internalDictionary[key];
                }
                return indeendentTags;
            }

            /// <summary>
            /// Get List of IndependentTag - Where the IndependentTag ownerViewId is view.Id
            /// </summary>
            public static List<IndependentTag> Get(View view, ElementId key)
            {
                return Get(key)
                    .Where(e => e.OwnerViewId == view.Id)
                    .ToList();
            }

            /// <summary>
            /// Remove value - Record XYZ
            /// </summary>
            public static void Remove(Element element, IndependentTag value)
            {
                Remove(element.GetElementRunId(), value);
            }

            /// <summary>
            /// Remove value - Record XYZ
            /// </summary>
            public static void Remove(ElementId key, IndependentTag value)
            {
                if (internalDictionary.ContainsKey(key))
                {
                    var list = internalDictionary[key];
                    // A position is recorded only for a tag that was actually in the list, so
                    // removing an unknown tag leaves the pending position as it was.
                    if (list.Contains(value))
                    {
                        list.Remove(value);
                        RecordXYZ(value);
                    }
                }
            }


            public static Dictionary<ElementId, List<IndependentTag>> SelectViewTags(Document doc, BuiltInCategory familyCategory, List<string> familyName)
            {
                // This reads the document directly and neither reads nor changes the cached
                // dictionary.
                var result = doc.Select(familyCategory, familyName)
                    .GroupBy(f => f.OwnerViewId)
                    .ToDictionary(f => f.Key, f => f.ToList());
                return result;
            }

            public static Dictionary<ElementId, List<IndependentTag>> SelectTags(Document doc, View view, BuiltInCategory familyCategory, List<string> familyName)
            {
                var result = doc.Select(familyCategory, familyName)
                    .Where(e => e.OwnerViewId == view.Id)
                    .GroupBy(f => f.GetHostElement()?.Id ?? ElementId.InvalidElementId)
                    .ToDictionary(f => f.Key, f => f.ToList());
                return result;
            }

            /// <summary>
            /// Start new Dictionary<ElementId, List<IndependentTag>>
            /// </summary>
            public static void Start(Document doc, BuiltInCategory familyCategory, List<string> familyName)
            {
                // Clear empties the old dictionary before it is replaced. Lists obtained earlier
                // through Get keep their items but are no longer part of the cache. Any pending
                // position is kept.
                Clear();
                internalDictionary = doc.GetIndependentTagDictionaryHostRunId(familyCategory, familyName);
            }

            /// <summary>
            /// Start new Dictionary<ElementId, List<IndependentTag>> of
            /// </summary>
            public static void Start(Document doc, BuiltInCategory familyCategory, string familyName)
            {
                Start(doc, familyCategory, new List<string>() { familyName });
            }

            /// <summary>
            /// Clear Dictionary
            /// </summary>
            public static void Clear()
            {
                internalDictionary.Clear();
            }

            private static void TransactionXYZ(IndependentTag tag)
            {
                // With no pending position the tag is left alone and no transaction is opened.
                if (XYZ == null) return;
                try
                {
                    var transaction = new Transaction(tag.Document);
                    transaction.Start("Move Tag");
                    transaction.Rename();
                    // GetXYZ also clears the stored position, so one recorded position moves only
                    // one tag. Exceptions are swallowed, and one thrown before this line leaves
                    // the position pending for the next Add.
                    tag.TagHeadPosition = GetXYZ();
                    transaction.Commit();
                }
                catch { }
            }

            private static void RecordXYZ(IndependentTag value)
            {
                try
                {
                    ElementId elementId = value.Id;
                    string name = value.Name;
                    // The first tag removed after a reset is always recorded. After that, a tag
                    // replaces the record only when the stored name's ToCompareSpecial value is
                    // greater than its own. For example, removing tags whose names compare as 5
                    // and then 3 records the second tag's position, while the order 3 then 5 keeps
                    // the first.
                    if ((ElementId == ElementId.InvalidElementId) ||
                        (Name.ToCompareSpecial() > name.ToCompareSpecial()))
                    {
                        SetXYZ(value.TagHeadPosition);
                        // These are set after SetXYZ because SetXYZ clears ElementId and Name. In
                        // the other order the record would be wiped.
                        ElementId = elementId;
                        Name = name;
                    }
                }
                catch { }
            }

            public static void SetXYZ(XYZ xyz)
            {
                // Because this resets ElementId, a position set from outside is replaced by the
                // next tag that Remove records.
                ClearXYZ();
                XYZ = xyz;
            }

            private static void ClearXYZ()
            {
                XYZ = null;
                ElementId = ElementId.InvalidElementId;
                Name = String.Empty;
            }

            public static XYZ GetXYZ()
            {
                // Reading consumes the position, because the stored values are reset before the
                // value is returned.
                var value = XYZ;
                ClearXYZ();
                return value;
            }

            /// <summary>
            /// Holds the pending head position together with the id and name of the tag it came
            /// from. Null means no move is pending.
            /// </summary>
            private static XYZ XYZ = null;
            private static ElementId ElementId = ElementId.InvalidElementId;
            private static string Name = String.Empty;

            /// <summary>
            /// Count of Keys from Dictionary
            /// </summary>
            public static int Count
            {
                get
                {
                    return internalDictionary.Count;
                }
            }
            /// <summary>
            /// Count of All values from Dictionary
            /// </summary>
            public static int CountAll
            {
                get
                {
                    // Sums the sizes of all lists. For example, two keys holding 3 tags and 1 tag
                    // give 4 here, while Count gives 2.
                    int count = 0;
                    foreach (var item in internalDictionary)
                    {
                        count += item.Value.Count;
                    }
                    return count;
                }
            }
        }
    }
}

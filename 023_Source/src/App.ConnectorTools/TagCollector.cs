/*
 * Finds IndependentTag elements of one category whose type name is in a given list, groups them by
 * the run or element they tag, and keeps that grouping in a static registry. Other code adds to,
 * removes from and queries the registry. ReloadTags rebuilds the shared Highlight dictionary from
 * the document, while AddTag and RemoveTag edit it one tag at a time. Removing a tag can record
 * its head position as pending. The next AddTag then moves the added tag's head to that position
 * in its own transaction, so a remove followed by an add puts the new tag where the old one sat.
 */
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.ConnectorTools;

internal static class TagCollector
{
    /// <summary>
    /// Returns a lazy query: the class and category filters run in Revit, while the type-name match
    /// and the StorageTagFinderService exclusion run in memory each time the result is enumerated.
    /// An empty elementNames list yields no tags.
    /// </summary>
    private static IEnumerable<IndependentTag> FindTags(this Document document, BuiltInCategory builtInCategory, List<string> elementNames)
    {
        var storageTagFinderService = new StorageTagFinderService();
        return new FilteredElementCollector(document)
            .OfClass(typeof(IndependentTag))
            .OfCategory(builtInCategory)
            .Cast<IndependentTag>()
            .Where(e => elementNames.Contains(PartTypeResolver.GetTypeName(e)))
            .Where(e => !storageTagFinderService.Contain(e));
    }

    /// <summary>
    /// Keys are the run-or-element id of the tagged element, so tags on different pieces of one run
    /// share a list; tags whose tagged element cannot be resolved are pooled under
    /// InvalidElementId.
    /// </summary>
    internal static Dictionary<ElementId, List<IndependentTag>> GroupTagsByElement(this Document document, BuiltInCategory builtInCategory, List<string> elementNames)
    {
        return FindTags(document, builtInCategory, elementNames)
            .GroupBy(e =>
            {
                var element = TagElementResolver.GetTaggedElement(e);
                if (element != null)
                    return ConduitExtensions.GetRunOrElementId(element);
                return ElementId.InvalidElementId;
            })
            .ToDictionary(g => g.Key, g => g.ToList());
    }

    public static class TagRegistry
    {
        static IndependentTagService IndependentTagService = new IndependentTagService();

        /// <summary>
        /// Maps a run-or-element id to its tags. ReloadTags replaces the whole instance, and
        /// RemoveTag leaves keys whose lists have become empty.
        /// </summary>
        static Dictionary<ElementId, List<IndependentTag>> Highlight = new Dictionary<ElementId, List<IndependentTag>>();

        public static void AddTagForElement(Element element, IndependentTag independentTag)
        {
            AddTag(ConduitExtensions.GetRunOrElementId(element), independentTag);
        }

        public static void AddTag(ElementId elementId, IndependentTag independentTag)
        {
            // The pending head position is applied before the duplicate check, so re-adding a tag
            // that is already listed still moves it.
            HighlightStart(independentTag);

            if (Highlight.ContainsKey(elementId))
            {
                var list = Highlight[elementId];
                if (!list.Contains(independentTag))
                {
                    list.Add(independentTag);
                }
            }
            else
            {
                var list = new List<IndependentTag>();
                list.Add(independentTag);
                Highlight.Add(elementId, list);
            }
        }

        public static List<ElementId> GetTaggedElementIds()
        {
            return Highlight.Keys.ToList();
        }

        public static List<IndependentTag> GetTagsForElement(Element element)
        {
            return GetTagsForElementId(ConduitExtensions.GetRunOrElementId(element));
        }

        public static List<IndependentTag> GetTagsForElementInView(View view, Element element)
        {
            var elementId = ConduitExtensions.GetRunOrElementId(element);
            return GetViewTagsForElementId(view, elementId);
        }

        /// <summary>
        /// When the key exists, the registry's own list is returned, so a caller that changes it
        /// changes the registry; otherwise a new empty list is returned.
        /// </summary>
        public static List<IndependentTag> GetTagsForElementId(ElementId elementId)
        {
            var list = new List<IndependentTag>();
            if (Highlight.ContainsKey(elementId))
            {
                list = Highlight[elementId];
            }
            return list;
        }

        public static List<IndependentTag> GetViewTagsForElementId(View view, ElementId elementId)
        {
            return GetTagsForElementId(elementId).Where(e => e.OwnerViewId == view.Id).ToList();
        }

        public static void RemoveTagForElement(Element element, IndependentTag independentTag)
        {
            RemoveTag(ConduitExtensions.GetRunOrElementId(element), independentTag);
        }

        /// <summary>
        /// Does nothing when the key or the tag is absent. The key stays even when its list becomes
        /// empty, so ElementCount still counts it.
        /// </summary>
        public static void RemoveTag(ElementId elementId, IndependentTag independentTag)
        {
            if (Highlight.ContainsKey(elementId))
            {
                var list = Highlight[elementId];
                if (list.Contains(independentTag))
                {
                    list.Remove(independentTag);
                    HighlightEnd(independentTag);
                }
            }
        }

        public static Dictionary<ElementId, List<IndependentTag>> GroupFilteredTags(Document Document, BuiltInCategory builtInCategory, List<string> elementNames)
        {
            var independentTags = TagCollector.FindTags(Document, builtInCategory, elementNames);
            return independentTags.GroupBy(g => g.OwnerViewId).ToDictionary(g => g.Key, g => g.ToList());
        }

        public static Dictionary<ElementId, List<IndependentTag>> GroupViewTags(Document Document, View view, BuiltInCategory builtInCategory, List<string> elementNames)
        {
            var independentTags = TagCollector.FindTags(Document, builtInCategory, elementNames);
            // Keys here are the tagged element's own id, not its run id, so they differ from the
            // registry's keys for elements that belong to a run.
            return independentTags.
                Where(e => e.OwnerViewId == view.Id).
                GroupBy(g => TagElementResolver.GetTaggedElement(g)?.Id ?? ElementId.InvalidElementId).
                ToDictionary(g => g.Key, g => g.ToList());
        }

        public static void ReloadTags(Document Document, BuiltInCategory builtInCategory, List<string> elementNames)
        {
            ClearTags();
            Highlight = TagCollector.GroupTagsByElement(Document, builtInCategory, elementNames);
        }

        public static void ReloadTagsForName(Document Document, BuiltInCategory builtInCategory, string elementName)
        {
            ReloadTags(Document, builtInCategory, new List<string>() { elementName });
        }

        public static void ClearTags()
        {
            Highlight.Clear();
        }

        /// <summary>
        /// Does nothing when no position is pending. Taking the position clears it, so it moves at
        /// most one tag. Any exception is swallowed, and AddTag still registers the tag.
        /// </summary>
        static void HighlightStart(IndependentTag independentTag)
        {
            if (HighlightPositionMax == null)
                return;

            try
            {
                var transaction = new Transaction(independentTag.Document);
                transaction.Start(StringTable.StringAt892());

                TransactionHelpers.AppendMarker(transaction);
                independentTag.TagHeadPosition = TakePendingHeadPosition();

                transaction.Commit();
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Keeps one candidate: the first tag removed, or a later one whose name compares lower
        /// than the stored name under NaturalStringComparer.
        /// </summary>
        static void HighlightEnd(IndependentTag independentTag)
        {
            try
            {
                var independentTagId = independentTag.Id;
                var independentTagName = independentTag.Name;
                if (HighlightId == ElementId.InvalidElementId || NaturalStringComparer.Instance.Compare(HighlightName, independentTagName) > 0)
                {
                    // SetPendingHeadPosition clears HighlightId and HighlightName, so they must be
                    // assigned after this call.
                    SetPendingHeadPosition(independentTag.TagHeadPosition);
                    HighlightId = independentTagId;
                    HighlightName = independentTagName;
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Shared pending state: the head position for the next AddTag, plus the id and name of the
        /// tag it came from. A null position means nothing is pending.
        /// </summary>
        static XYZ? HighlightPositionMax = null;
        static ElementId HighlightId = ElementId.InvalidElementId;
        static string HighlightName = String.Empty;

        /// <summary>
        /// Because this resets HighlightId to InvalidElementId, the next RemoveTag overwrites a
        /// position queued here, whatever its name.
        /// </summary>
        public static void SetPendingHeadPosition(XYZ positionMax)
        {
            HighlightPositionReset();
            HighlightPositionMax = positionMax;
        }

        private static void HighlightPositionReset()
        {
            HighlightPositionMax = null;
            HighlightId = ElementId.InvalidElementId;
            HighlightName = String.Empty;
        }

        /// <summary>
        /// Returns the pending position, or null, and resets all three fields so that position is
        /// used only once.
        /// </summary>
        public static XYZ? TakePendingHeadPosition()
        {
            var position = HighlightPositionMax;
            HighlightPositionReset();
            return position;
        }

        public static int ElementCount => Highlight.Count;

        /// <summary>
        /// Sums list lengths over all keys; a tag added under two keys is counted twice.
        /// </summary>
        public static int TagCount
        {
            get
            {
                int count = 0;
                foreach (var item in Highlight)
                {
                    count += item.Value.Count;
                }
                return count;
            }
        }
    }
}

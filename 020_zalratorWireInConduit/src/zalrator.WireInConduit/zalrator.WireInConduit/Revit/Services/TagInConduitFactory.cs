/*
 * Groups elements by the set of tag family symbols each one carries, so elements that share the
 * same set end up under one key. Add sorts and de-duplicates the incoming symbols and asks Contain
 * whether an identical set is already stored. If one is, the element joins that group; if not, the
 * element's own id becomes a new key. symbolDictionary maps each key to its symbol list, and
 * elementIdDictionary maps the same key to every element in that group. Keys exist in both
 * dictionaries together, and no stored symbol list is ever empty.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInConduitFactory
    {
        readonly Dictionary<ElementId, List<ElementId>> elementIdDictionary;
        readonly Dictionary<ElementId, List<FamilySymbol>> symbolDictionary;
        readonly IndependentTagService independentTagService;

        public TagInConduitFactory()
        {
            this.elementIdDictionary = new Dictionary<ElementId, List<ElementId>>();
            this.symbolDictionary = new Dictionary<ElementId, List<FamilySymbol>>();
            this.independentTagService = new IndependentTagService();
        }

        /// <summary>
        /// Elements with no symbols are not recorded in either dictionary.
        /// </summary>
        public void Add(Element element, IEnumerable<FamilySymbol> familys)
        {
            if (!familys.Any())
                return;

            // OrderBy is a stable sort, so the second call becomes the main key: the result is
            // ordered by FamilyName, with ties ordered by Name.
            familys = familys
                .OrderBy((t) => t.Name)
                .OrderBy((t) => t.FamilyName);

            // Keeps the first symbol for each Id, which also keeps the sorted order, so the stored
            // list has no duplicate ids.
            familys = familys
                .GroupBy((tag) => tag.Id)
                .Select((tag) => tag.First());

            // When no matching set exists, the new key is this element's own id, and it is then
            // added as the first member of its own group below.
            if (!Contain(familys, out var elementId))
            {
                this.symbolDictionary.Add(element.Id, familys.ToList());
                elementId = element.Id;
            }

            if (this.elementIdDictionary.ContainsKey(elementId))
            {
                this.elementIdDictionary[elementId].Add(element.Id);
            }
            else
            {
                this.elementIdDictionary.Add(elementId, new List<ElementId>() { element.Id });
            }
        }

        /// <summary>
        /// The sum of id values is a cheap first filter, and SetEquals confirms the match. For
        /// example, ids {3,9} and {5,7} both sum to 12, but SetEquals rejects the pair. Returns the
        /// first matching key, or InvalidElementId and false.
        /// </summary>
        bool Contain(IEnumerable<FamilySymbol> familys, out ElementId elementId)
        {
            elementId = ElementId.InvalidElementId;

            var key = Sum(familys);
            var ids = new HashSet<ElementId>(familys.Select((tag) => tag.Id));
            var contain = this.symbolDictionary.Where((e) =>
            {
                return Sum(e.Value) == key && ids.SetEquals(e.Value.Select((tag) => tag.Id));
            });

            if (contain.Any())
            {
                elementId = contain.First().Key;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds up GetValue of every symbol id. Different sets can give the same total, so this
        /// value is only a pre-check.
        /// </summary>
        long Sum(IEnumerable<FamilySymbol> familys)
        {
            long key = familys
                .Sum((tag) => tag.Id.GetValue());

            return key;
        }

        /// <summary>
        /// The last OrderBy is the main key: groups are sorted by the smallest ToCompareSpecial of
        /// their symbol names, and ties by the first symbol's Name. First() is safe here because
        /// Add never stores an empty list.
        /// </summary>
        public Dictionary<ElementId, List<FamilySymbol>> GetSymbols()
        {
            return this.symbolDictionary
                .OrderBy((x) => { return x.Value.First().Name; })
                .OrderBy((x) =>
                {
                    return x.Value.Min((e) => e.Name.ToCompareSpecial());
                })
                .ToDictionary((x) => x.Key, (x) => x.Value);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later Add calls and can change
        /// the stored groups.
        /// </summary>
        public Dictionary<ElementId, List<ElementId>> GetElementIds()
        {
            return this.elementIdDictionary;
        }
    }
}

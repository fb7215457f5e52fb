/*
 * Groups elements by the exact set of family symbols each one carries. Add removes duplicate
 * symbols and asks Exist for a group with the same id set; if there is none, the element's own id
 * becomes the key of a new group. Both dictionaries share that key, and GetSymbols and
 * GetElementIds read the groups back.
 */
using Autodesk.Revit.DB;

using CircuitParameterHelpers;

using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInConduitFactory
    {
        private readonly Dictionary<ElementId, List<ElementId>> dictionaryElementIds;
        private readonly Dictionary<ElementId, List<FamilySymbol>> dictionaryFamilySymbols;
        private readonly IndependentTagService independentTagService;

        public TagInConduitFactory()
        {
            dictionaryElementIds = new Dictionary<ElementId, List<ElementId>>();
            dictionaryFamilySymbols = new Dictionary<ElementId, List<FamilySymbol>>();
            independentTagService = new IndependentTagService();
        }

        public void Add(Element element, IEnumerable<FamilySymbol> familys)
        {
            if (!familys.Any()) return;

            // The later OrderBy is stable, so symbols end up sorted by FamilyName and then by
            // Name; GroupBy then keeps the first symbol for each Id, which drops duplicates.
            familys = familys.OrderBy(e => e.Name).OrderBy(e => e.FamilyName).GroupBy(e => e.Id).Select(e => e.First());

            if (!Exist(familys, out ElementId key))
            {
                dictionaryFamilySymbols.Add(element.Id, familys.ToList());
                key = element.Id;
            }

            if (dictionaryElementIds.ContainsKey(key))
            {
                dictionaryElementIds[key].Add(element.Id);
            }
            else
            {
                dictionaryElementIds.Add(key, new List<ElementId>() { element.Id });
            }
        }

        private bool Exist(IEnumerable<FamilySymbol> familys, out ElementId componentId)
        {
            // The id sum is only a pre-filter: {5,7} and {4,8} both sum to 12, so SetEquals makes
            // the final decision.
            long sum = Sum(familys);
            var ids = new HashSet<ElementId>(familys.Select(e => e.Id));

            var select = dictionaryFamilySymbols.Where(kp => Sum(kp.Value) == sum && ids.SetEquals(kp.Value.Select(e => e.Id)));

            componentId = ElementId.InvalidElementId;
            if (select.Any())
            {
                componentId = select.First().Key;
                return true;
            }

            return false;
        }

        private long Sum(IEnumerable<FamilySymbol> familys)
            => familys.Sum(e => e.Id.GetValue());

        /// <summary>
        /// The last OrderBy is the primary sort, so groups are ordered by the naturally smallest
        /// symbol name in each group, and ties are broken by the first name.
        /// </summary>
        public Dictionary<ElementId, List<FamilySymbol>> GetSymbols()
            => dictionaryFamilySymbols
            .OrderBy(kp => kp.Value.First().Name)
            .OrderBy(kp => kp.Value.OrderBy(e => e.Name, NaturalStringComparer.Instance).First().Name, NaturalStringComparer.Instance)
            .ToDictionary(kp => kp.Key, kp => kp.Value);

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made by a caller change the
        /// factory's groups.
        /// </summary>
        public Dictionary<ElementId, List<ElementId>> GetElementIds()
            => dictionaryElementIds;
    }
}

/*
 * Sorts independent tags for display. Visible tags come first, then tags of the TagInConduit
 * family, and then tags ordered by family name and type name.
 */
using Autodesk.Revit.DB;
using App.ConnectorTools;
using zalrator.WireInConduit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInOrderService
    {
        readonly IndependentTagService independentTagService;
        public TagInOrderService()
        {
            this.independentTagService = new IndependentTagService();
        }

        /// <summary>
        /// Each OrderBy is stable and re-sorts the whole list, so the last call has the highest
        /// priority. Visibility comes first (true before false), then TagInConduit family tags,
        /// then family name, then type name by ToCompareSpecial, and finally the raw type name. The
        /// result is a new list, so the passed list is left unsorted.
        /// </summary>
        public IList<IndependentTag> Order(IList<IndependentTag> independentTags)
        {
            independentTags = independentTags
                .OrderBy(e => this.independentTagService.GetFamilySymbol(e).Name)
                .OrderBy(e => this.independentTagService.GetFamilySymbol(e).Name.ToCompareSpecial())
                .OrderBy(e => this.independentTagService.GetFamily(e).Name)
                .OrderByDescending(e => this.independentTagService.GetFamily(e).Name == WireInUtil.TagInConduit)
                .OrderByDescending(e => e.IsVisibleInView())
                .ToList();

            return independentTags;
        }
    }
}

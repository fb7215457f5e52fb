/*
 * Sorts independent tags so that tags visible in the view come first, then tags of one particular
 * family, then tags ordered by family name, then by type name.
 */
using Autodesk.Revit.DB;

using App.ConnectorTools;
using CircuitParameterHelpers;

using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInOrderService
    {
        private readonly IndependentTagService independentTagService;

        public TagInOrderService()
        {
            independentTagService = new IndependentTagService();
        }

        public IList<IndependentTag> Order(IList<IndependentTag> independentTags)
        {
            // Each OrderBy is stable and re-sorts the whole list, so the last key is primary and
            // the earlier keys only break ties; the caller's list is left unchanged and a new list
            // is returned.
            independentTags = independentTags
                .OrderBy(t => GetFamilySymbol(t))
                .OrderBy(t => GetFamilySymbol(t), NaturalStringComparer.Instance)
                .OrderBy(t => GetFamily(t))
                .OrderByDescending(t => GetFamily(t) == TextResources.GetLabelFour())
                .OrderByDescending(t => ElementPlacement.IsVisibleInView(t, null))
                .ToList();

            return independentTags;
        }

        private string GetFamilySymbol(IndependentTag t)
            => independentTagService.GetFamilySymbol(t).Name;

        private string GetFamily(IndependentTag t)
            => independentTagService.GetFamily(t).Name;
    }
}

/*
 * Finds or creates an arrowhead type and assigns it as the leader arrowhead of a family type.
 * SetLeaderArrow gets the arrow from GetArrow. GetArrow collects every element type that has an
 * arrow-type parameter and takes the first one whose name starts with the given text. If none
 * matches, it duplicates a copyable arrowhead under that name and sets its size, style, closed,
 * width and filled parameters. Duplicating and setting parameters change the document, so an open
 * transaction is needed.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ArrowHeadService
    {
        public ArrowHeadService()
        {

        }

        public void SetLeaderArrow(FamilySymbol familySymbol, string name)
        {
            var document = familySymbol.Document;
            // A null result, when nothing matches and nothing can be copied, leaves the family
            // type unchanged.
            var arrow = GetArrow(document, name);
            if (arrow != null)
            {
                familySymbol.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD)?.Set(arrow.Id);
            }
        }

        private ElementType GetArrow(Document document, string name)
        {
            var provider = new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM));
            var arrowHeads = new FilteredElementCollector(document)
                .OfClass(typeof(ElementType))
                .Where(e => e.get_Parameter(BuiltInParameter.ARROW_TYPE) != null)
                .Cast<ElementType>().ToList();

            // This is a prefix match, so a type whose name extends the requested text also counts;
            // among several matches the collector's order decides.
            var arrow = arrowHeads.FirstOrDefault(x => x.Name.StartsWith(name));
            if (arrow == null)
            {
                // The duplicate inherits every other setting of the first copyable arrowhead, and
                // the lines below override the arrow parameters.
                var copyable = arrowHeads.FirstOrDefault(x => x.CanBeCopied);
                if (copyable != null)
                {
                    arrow = copyable.Duplicate(name);
                    arrow.get_Parameter(BuiltInParameter.ARROW_SIZE).Set(0.006561679790026247);
                    arrow.get_Parameter(BuiltInParameter.ARROW_TYPE).Set(8);
                    arrow.get_Parameter(BuiltInParameter.ARROW_CLOSED).Set(0);
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROW_WIDTH).Set(0.2617993877991494); // 15 deg angle
                    arrow.get_Parameter(BuiltInParameter.ARROW_FILLED).Set(1);
                }
            }
            return arrow;
        }
    }
}

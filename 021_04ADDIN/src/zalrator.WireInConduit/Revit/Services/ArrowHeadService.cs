/*
 * Finds or creates a leader arrowhead type and assigns it to a family type's leader arrowhead
 * parameter. SetLeaderArrow relies on GetArrow, which reuses an arrowhead type by name prefix or
 * duplicates and configures a copyable one. Both steps change the document, so callers need an
 * open transaction.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ArrowHeadService
    {
        public void SetLeaderArrow(FamilySymbol familySymbol, string name = "WireInConduit")
        {
            var document = familySymbol.Document;
            var arrow = GetArrow(document, name);
            // If no arrowhead exists and none can be created, or the family type lacks the
            // parameter, the symbol is left unchanged.
            if (arrow is null) return;
            var parameter = familySymbol.get_Parameter(BuiltInParameter.RBS_LEADER_ARROWHEAD_PARAM);
            if (parameter is null) return;
            parameter.Set(arrow.Id);
        }

        private ElementType GetArrow(Document document, string name)
        {
            var provider = new ParameterValueProvider(new ElementId(BuiltInParameter.TYPE_NAME));

            // Arrowhead types are recognised as element types that carry an arrowhead length
            // parameter.
            var elementTypes = new FilteredElementCollector(document)
                .OfClass(typeof(ElementType))
                .Where(e => e.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_LENGTH) is not null)
                .Cast<ElementType>()
                .ToList();

            // This is a prefix match, so a type named "WireInConduit 2" also satisfies the default
            // name.
            var arrow = elementTypes
                .FirstOrDefault(x => x.Name.StartsWith(name));
            if(arrow is null)
            {
                var template = elementTypes
                    .FirstOrDefault(x => x.CanBeCopied);
                if(template is not null)
                {
                    arrow = template.Duplicate(name);
                    // Internal lengths are in feet: 2 mm / 25.4 ≈ 0.0787 in, / 12 ≈ 0.00656 ft.
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_LENGTH).Set(2.0 / 25.4 / 12.0);
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_ANGLE).Set(8);
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_LINE_WEIGHT).Set(0);
                    // Angle parameters take radians: 15 × π / 180 ≈ 0.2618.
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_FREEFORM_LEG_ANGLE).Set(15.0 * System.Math.PI / 180.0);
                    arrow.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD_FLOW_DIRECTION).Set(1);
                }
            }

            return arrow;
        }
    }
}

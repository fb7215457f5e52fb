/*
 * Assigns a leader arrowhead type to a family symbol. It reuses an arrow type whose name starts
 * with the given name, or else duplicates a copyable arrow type and configures it. Arrow types are
 * recognised as element types carrying the arrow reference length parameter. Duplicating and
 * setting parameters modify the document, so a Revit transaction must be open.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services;

public class ArrowHeadService
{
    public void SetLeaderArrow(FamilySymbol familySymbol, string name = "WireInConduit")
    {
        var document = familySymbol.Document;
        var arrowType = CreateWireInArrowType(document, name);
        if (arrowType is not null)
        {
            // If the symbol has no leader arrowhead parameter, nothing is set.
            familySymbol.get_Parameter(BuiltInParameter.FAMILY_TEXT_LEADER_ARROWHEAD)?.Set(arrowType.Id);
        }
    }
    private ElementType CreateWireInArrowType(Document document, string name)
    {
        var arrowTypes = new FilteredElementCollector(document)
            .OfClass(typeof(ElementType))
            .Where(element => element.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_LENGTH) is not null)
            .Cast<ElementType>()
            .ToList();

        // Try find WireInConduit
        var arrowType = arrowTypes.FirstOrDefault(arrowType => arrowType.Name.StartsWith(name));

        // With no named match and no copyable type, null is returned and the symbol is left
        // unchanged.
        if (arrowType is null)
        {
            // Try find any
            var arrowType2 = arrowTypes.FirstOrDefault(arrowType => arrowType.CanBeCopied);
            if (arrowType2 is not null)
            {
                // Create WireInConduit
                arrowType = arrowType2.Duplicate(name) as ElementType;
                // Revit stores lengths in feet: 2 / 304.8 = 0.00656… ft.
                arrowType.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_WIDTH).Set(0.006561679790026247); // 2mm
                arrowType.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_LENGTH).Set(8); // 8 times
                arrowType.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_STROKE).Set(0); // 0 degrees
                // Angles are stored in radians, so 15° is converted by π/180.
                arrowType.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_HALF_ANGLE).Set(15d * Math.PI / 180); // 15 degrees
                arrowType.get_Parameter(BuiltInParameter.TEXT_ARROW_REF_FILLED).Set(1); // On
            }
        }

        return arrowType;
    }
}

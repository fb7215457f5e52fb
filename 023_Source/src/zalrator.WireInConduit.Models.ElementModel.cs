/*
 * Wraps a settable Revit element and builds a display label from its name, level, exit number,
 * space name and room name, in that order, caching the label after it is first built.
 */
using Autodesk.Revit.DB;
#nullable disable
namespace zalrator.WireInConduit.Models
{
    public class ElementModel
    {
        Element _element;
        public Element Element { get { return _element; } set { _element = value; } }
        /// <summary>
        /// Reads through the Element property, so it throws if no element has been assigned yet.
        /// </summary>
        public ElementId Id => Element.Id;
        string _str;
        /// <summary>
        /// The label is built once and kept in _str, so later changes to the element or reassigning
        /// Element do not change it. For example, a family instance named "Light" on level "L1" in
        /// space "Office", with no exit-number or room-name parameter, gives "Light L1 Office".
        /// </summary>
        public override string ToString()
        {
            if (_str is not null)
                return _str;

            _str = $"{Element.Name ?? string.Empty}";

            var document = Element.Document;
            // The level comes from LevelId when it is set; only when it is invalid does the family
            // level parameter supply it, formatted as its display value.
            if (Element.LevelId != ElementId.InvalidElementId)
            {
                var level = document.GetElement(Element.LevelId);
                if (level is not null)
                    _str += " " + level.Name;
            }
            else if (Element.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM) is var parameter && parameter is not null)
            {
                _str += " " + parameter.AsValueString();
            }

            if (Element.get_Parameter(BuiltInParameter.EXIT_NUMBER) is var parameterExit && parameterExit is not null)
            {
                _str += " " + parameterExit.AsString();
            }

            if (Element is FamilyInstance familyInstance)
            {
                if (familyInstance.Space is not null)
                {
                    _str += " " + familyInstance.Space.Name;
                }

                if (Element.get_Parameter(BuiltInParameter.ROOM_NAME) is var parameterSpace && parameterSpace is not null)
                {
                    _str += " " + parameterSpace.AsString();
                }
            }

            return _str;
        }
    }
}

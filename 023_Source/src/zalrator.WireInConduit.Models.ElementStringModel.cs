/*
 * Builds display labels for a fixed Revit element, made the same way as in ElementModel: name,
 * level, exit number, space name and room name, cached after the first call. Two static factories
 * turn a sequence of elements, or of ids resolved in a document, into wrappers lazily.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
#nullable disable
namespace zalrator.WireInConduit.Models
{
    public class ElementStringModel
    {
        /// <summary>
        /// Uses yield, so nothing is wrapped until the caller enumerates, and each enumeration
        /// makes new wrappers with empty caches.
        /// </summary>
        public static IEnumerable<ElementStringModel> Convert(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                yield return new ElementStringModel(element);
            }
        }
        /// <summary>
        /// Each id is looked up only when iteration reaches it. A lookup that returns null is still
        /// wrapped unchanged, and calling ToString on that wrapper then throws on Element.Name.
        /// </summary>
        public static IEnumerable<ElementStringModel> Convert(Document document, IEnumerable<ElementId> elementIds)
        {
            foreach (var elementId in elementIds)
            {
                var element = document.GetElement(elementId);
                yield return new ElementStringModel(element);
            }
        }

        readonly Element _element;
        public ElementStringModel(Element element)
        {
            this._element = element;
        }
        public Element Element => _element;
        string _str;
        /// <summary>
        /// The first call fixes the label in _str, so the same wrapper always shows the same text.
        /// For example, an element named "Panel" on level "L2" gives "Panel L2", and more parts are
        /// added only when the matching parameters or space exist.
        /// </summary>
        public override string ToString()
        {
            if (_str is not null)
                return _str;

            _str = $"{Element.Name ?? string.Empty}";

            var document = Element.Document;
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

            // If the exit-number parameter exists but holds no string, AsString gives null.
            // Concatenating null adds nothing, which leaves only a trailing space, e.g. "Panel L2
            // ".
            if (Element.get_Parameter(BuiltInParameter.EXIT_NUMBER) is var parameterExit && parameterExit is not null)
            {
                _str += " " + parameterExit.AsString();
            }

            // Space and room name are read only for family instances. Other elements get only the
            // name, level and exit-number parts.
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

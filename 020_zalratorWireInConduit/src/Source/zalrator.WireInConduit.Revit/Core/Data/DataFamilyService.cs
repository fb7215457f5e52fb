/*
 * Makes sure a named family is in the Revit document with a leader arrowhead set on its types.
 * LoadFamily returns an existing family that already has types. Otherwise it loads the family from
 * a file and, for each type, sets the leader arrowhead inside its own transaction. GetArrow
 * supplies the arrowhead, finding a matching arrow type or creating one.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Properties;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    internal class DataFamilyService : AppDocumentCommand
    {
        public DataFamilyService(Document document) : base(document)
        {
        }

        public ElementId LoadFamily(String name, String filename)
        {
            var document = GetDocument();
            var family = document.GetFamily(name);

            // A family with no types is treated as absent and goes through loading again.
            if (family != null && family.GetFamilySymbolIds().Any())
            {
                return family.Id;
            }

            var id = UtilFamily.LoadFamilyTransaction(document, name, filename);
            // A null id or an element that is not a Family skips this block, so the method returns
            // null.
            if (id != null && document.GetElement(id) is Family familyInner)
            {
                foreach (var item in familyInner.GetFamilySymbolIds())
                {
                    if (document.GetElement(item) is FamilySymbol familySymbol)
                    {
                        // GetArrow is called inside this transaction because duplicating an arrow
                        // type changes the document.
                        using (Transaction transaction = new Transaction(document))
                        {
                            transaction.Start("Set Leader");

                            var arrow = GetArrow(name);
                            if (arrow != null)
                            {
                                familySymbol.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD).Set(arrow.Id);
                            }

                            transaction.Commit();
                        }
                    }
                }
                return familyInner.Id;
            }

            return null;
        }

        private ElementType GetArrow(String name)
        {
            var document = GetDocument();

            var parameterProvider = new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM));

            // Arrow types are taken to be the element types that carry the ARROW_TYPE parameter.
            var arrows = new FilteredElementCollector(document).OfClass(typeof(ElementType))
                .Where(e => e.get_Parameter(BuiltInParameter.ARROW_TYPE) != null)
                .Cast<ElementType>()
                .ToList();

            // Matching is by prefix, so an arrow named "Tag 2" is returned when name is "Tag".
            ElementType result = arrows.FirstOrDefault(x => x.Name.StartsWith(name));
            if (result == null)
            {
                // With no match, the first copyable arrow type is duplicated under the given name
                // and its arrow parameters are overwritten. If none can be copied, null is
                // returned and the caller leaves the leader unset.
                ElementType arrowCopy = arrows.FirstOrDefault(x => x.CanBeCopied);
                if (arrowCopy != null)
                {
                    result = arrowCopy.Duplicate(name) as ElementType;

                    result.get_Parameter(BuiltInParameter.ARROW_SIZE).Set(0.006561679790026247);
                    result.get_Parameter(BuiltInParameter.ARROW_TYPE).Set(8);

                    result.get_Parameter(BuiltInParameter.ARROW_CLOSED).Set(0);
                    result.get_Parameter(BuiltInParameter.ARROW_WIDTH_ANGLE).Set(0.2617993877991494);

                    result.get_Parameter(BuiltInParameter.ARROW_FILLED).Set(1);
                }
            }

            return result;
        }
    }
}

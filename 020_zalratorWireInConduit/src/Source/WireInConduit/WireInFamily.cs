/*
 * Refreshes one tag family in a project document: it deletes that family's types that no
 * independent tag with a matching type name uses, then reloads the family from an .rfa file,
 * overwriting what is there. The reloaded type becomes the default for the wire-arrowheads id and
 * gets an arrowhead type, found by name prefix or made by copying. ExecutePurgeLoad runs purge
 * before reload. Each of the two steps opens and commits its own transaction. Every method reads
 * the active document again from the UIApplication instead of caching it.
 */
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit
{
    internal class WireInFamily
    {
        UIApplication uiapp;

        public WireInFamily(UIApplication _uiapp)
        {
            this.uiapp = _uiapp;
        }

        public void ExecutePurgeLoad()
        {
            // Family documents and a true Api.CheckIsNotFull both end the call before any
            // transaction is opened.
            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;

            // Purging first means the overwrite load acts on a family that keeps only the types
            // still used by tags.
            PurgeFamilys();
            ReLoadFamily();
        }

        public void ReLoadFamily()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            string familyName = WireInUtil.WireInConduit;
            var familyPath = Api.FileService.GetFilePath(familyName + ".rfa");
            // With no file found, the method returns before a transaction exists, so the document
            // is left unchanged.
            if (familyPath == null) return;

            Transaction transaction = new Transaction(document);
            transaction.Start("Load Family");

            // Any exception from loading, setting the default or setting the arrowhead is
            // swallowed, and the transaction is still committed, so earlier steps that succeeded
            // are kept.
            try
            {
                var familySymbol = document.LoadFamilySymbolOverWrite(familyPath, familyName);
                // The ElementId is built from the OST_ArrowheadsWire category value and serves as
                // the key for SetDefaultFamilyTypeId.
                var familyTypeId = new ElementId(BuiltInCategory.OST_ArrowheadsWire);
                document.SetDefaultFamilyTypeId(familyTypeId, familySymbol.Id);

                // This runs inside the open transaction because GetNewArrowWire may duplicate a
                // type.
                var newArrowWire = GetNewArrowWire();
                if (newArrowWire != null)
                {
                    familySymbol.get_Parameter(BuiltInParameter.FAMILY_ARROWHEAD).
                        Set(newArrowWire.Id);
                }
            }
            catch (Exception)
            {
            }

            transaction.Commit();
        }

        public void PurgeFamilys()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            string familyName = WireInUtil.WireInConduit;
            // The family name must match exactly, and only the first match is used; with none,
            // nothing is deleted and no transaction is opened.
            var family = new FilteredElementCollector(document).OfClass(typeof(Family))
                .Where(f => f.Name.Equals(familyName)).FirstOrDefault() as Family;

            if (family != null)
            {
                var symbolIds = family.GetFamilySymbolIds();
                var list = ListOfFamilySymbolIds();

                Transaction transaction = new Transaction(document);
                transaction.Start("Purge FamilySymbol");

                foreach (var symbolId in symbolIds)
                {
                    // A type survives only if some tag uses it; for example, a family with three
                    // types of which two are used by tags loses one type.
                    bool purge = !list.Contains(symbolId);
                    if (purge)
                    {
                        document.Delete(symbolId);
                    }
                }

                transaction.Commit();
            }
        }

        private List<ElementId> ListOfFamilySymbolIds()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            string conduitString = WireInUtil.WireInConduit;

            // The rule keeps tags whose model type name equals the family name string exactly.
            ElementParameterFilter parameterFilter = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(
                new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME),
                conduitString));

            var tags = new FilteredElementCollector(document)
                .OfClass(typeof(IndependentTag)).WherePasses(parameterFilter).
                Cast<IndependentTag>().ToList();

            // Distinct makes each type id appear once even when many tags share it.
            var ids = tags.Select(t => t.GetTypeId()).Distinct().ToList();

            return ids;
        }

        private ElementType GetNewArrowWire()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            ElementId typeParameterNameId = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
            ParameterValueProvider pvp = new ParameterValueProvider(typeParameterNameId);

            // An ElementType counts as an arrowhead candidate when it has the wire-arrowhead
            // line-weight parameter.
            var types = new FilteredElementCollector(document)
                .OfClass(typeof(ElementType)).Where(e => e.get_Parameter(BuiltInParameter.SYMBOL_LINE_WEIGHT_WIRE_ARROWHEADS) != null).ToList().Cast<ElementType>().ToList();

            ElementType newArrowWire = null;

            var requiredName = WireInUtil.WireInConduit;
            // A prefix match is used, so a type named with extra text after the family name also
            // qualifies, and the first one found wins.
            var types_WireInConduits = types.Where(x => x.Name.StartsWith(requiredName));
            if (types_WireInConduits.Any())
                newArrowWire = types_WireInConduits.FirstOrDefault();

            if (newArrowWire == null)
            {
                // With no prefix match, the first copyable candidate is duplicated under the exact
                // family name, and its arrowhead parameters are set to the fixed values below.
                var fillType = types.Where(x => x.CanBeCopied).FirstOrDefault();
                if (fillType != null)
                {
                    var value = 0.006561679790026247;
                    var valueInt = 8;

                    newArrowWire = fillType.Duplicate(requiredName);
                    newArrowWire.get_Parameter(BuiltInParameter.SYMBOL_LINE_WEIGHT).
                            Set(value);
                    newArrowWire.get_Parameter(BuiltInParameter.SYMBOL_LINE_WEIGHT_WIRE_ARROWHEADS).
                            Set(valueInt);
                    newArrowWire.get_Parameter(BuiltInParameter.SYMBOL_ASPECT_RATIO_WIRE_ARROWHEADS).
                            Set(0);
                    newArrowWire.get_Parameter(BuiltInParameter.SYMBOL_ARROWHEAD_ANGLE_WIRE_ARROWHEADS).
                            Set(0.2617993877991494);
                    newArrowWire.get_Parameter(BuiltInParameter.SYMBOL_ARROWHEAD_STYLE_WIRE_ARROWHEADS).
                            Set(1);
                }
            }

            // The result is null when there is neither a match nor a copyable type; ReLoadFamily
            // then leaves the arrowhead parameter untouched.
            return newArrowWire;
        }
    }
}

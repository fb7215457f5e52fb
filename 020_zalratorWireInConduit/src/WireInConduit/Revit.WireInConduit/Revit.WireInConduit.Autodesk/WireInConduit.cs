/*
 * Builds names for multi-category tag types from groups of wires, then finds or creates a type
 * with each name in a family named "WireInConduit" and writes back values parsed from that name.
 * SelectPowerFamilySymbol groups wires by electrical system and composes one or more names per
 * group from circuit name, concatenated wire tags, size, panel and, for return wires, circuit ids.
 * Each name goes to WireFamilySymbolGetType, which opens its own transaction and either rewrites
 * an existing type or duplicates one. WireInConduitParameter parses a name back into parameter
 * values by splitting on spaces. FamilySymbolWireConfigureDPlus steps a D parameter until the
 * tag's bounding-box width changes, and UpdateAllFamily runs that step over every matching tag
 * type in one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core;
using zalrator.WireInConduit.Revit.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    internal class WireInConduit
    {
        /// <summary>
        /// The document is read from the active UI document on each call, so names are resolved
        /// against whatever document is active at that moment.
        /// </summary>
        UIApplication uiapp;
        /// <summary>
        /// Composed names must keep circuit, type letters and size as the first three tokens
        /// separated by this character, because WireGetCircuitByFamilyName and
        /// WireInConduitParameter split on it.
        /// </summary>
        const char ConstWireSplit = ' ';
        /// <summary>
        /// Default upper bound of the D sweep; the sweep tries at most MaximumD + 1 values.
        /// </summary>
        internal const int MaximumD = 32;
        public WireInConduit(UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }
        /// <summary>
        /// Runs Api.Check and Log.ShowAbout.
        /// </summary>
        public void Execute()
        {
            Api.Check();
            Log.ShowAbout();
        }
        /// <summary>
        /// Returns at most one tag type per composed name, with nulls removed; groups are visited
        /// in order of their first wire's name as passed through UtilString.InsertSpace with 5, and
        /// an empty list of wires returns an empty list.
        /// </summary>
        public IEnumerable<FamilySymbol> SelectPowerFamilySymbol(List<SuperWire> powerWires)
        {
            var document = uiapp.ActiveUIDocument.Document;
            var familySymbolList = new List<FamilySymbol>();

            var dictionaryWiresByElectricalSystem = powerWires
                .GroupBy(e => e.ElectricalSystem.Id)
                .ToDictionary(e => e.Key, f => f.ToList());

            // One updater step is taken per electrical system group.
            using (var updater = new Extensions.UpdaterDisposable("Wire", dictionaryWiresByElectricalSystem.Count(), false))
            {
                foreach (var item in dictionaryWiresByElectricalSystem
                    .OrderBy(e => UtilString.InsertSpace(e.Value.First().GetName(true), 5)))
                {
                    updater.Update();
                    var electricalSystemId = item.Key;
                    var wires = item.Value;
                    var element = document.GetElement(electricalSystemId);

                    if (document.GetElement(electricalSystemId) is ElectricalSystem electricalSystem)
                    {
                        electricalSystem.GetWireShareGround();
                    }

                    // The first wire supplies the default name, size and panel, which are used
                    // unchanged when the group holds only return wires.
                    SuperWire sample = wires.First();

                    string wireName = sample.GetName(true);
                    string wireNameISG = sample.GetName(false);
                    string tagName = "";
                    string sizeName = sample.SizeName(true);

                    string panelName = sample.GetPanelName();

                    // These are lazy queries, evaluated again on each Any, First or Select;
                    // wiresNeutral and wiresGround keep filtering the query as first built, even
                    // after wiresOrdered is reassigned below.
                    var wiresOrdered = wires
                        .OrderBy(w => w.Type)
                        .Where(w => !w.IsTypeReturn())
                        ;

                    var wiresReturn = wires
                        .Where(w => w.IsTypeReturn())
                        ;

                    // Neutral
                    var wiresNeutral = wiresOrdered.Where(w => w.IsTypeNeutral());
                    // Ground
                    var wiresGround = wiresOrdered.Where(w => w.IsTypeGround());

                    var currentElectricalSystem = document.GetElement(electricalSystemId) as ElectricalSystem;
                    // Join mode, chosen when the system's wire type model parameter is "join" in
                    // any case: all non-return wires become one name, with tags concatenated and
                    // distinct sizes joined by "+", e.g. sizes "2.5" and "1.5" give "2.5+1.5"; the
                    // continue means return wires of this group get no type in this mode.
                    if (currentElectricalSystem != null && currentElectricalSystem.WireType.ModelParameter().ToLower() == "join" && wiresOrdered.Any())
                    {
                        tagName = wiresOrdered.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                        sizeName = wiresOrdered.Select(w => w.SizeName(false)).Distinct().Aggregate((a, b) => a + "+" + b);
                        wireName = wiresOrdered.First().GetName(true);

                        sizeName = wiresOrdered.First().AddTagMaterialName(sizeName);

                        wireName += " " + tagName;
                        wireName += " " + sizeName;

                        wireName += " (" + panelName + ")";
                        wireName = UtilString.RemoveNotAllowCharacter(wireName);

                        familySymbolList.Add(WireFamilySymbolGetType(wireName));
                        continue;
                    }

                    if (wiresOrdered.Any())
                    {
                        // A ground whose size differs from the first ordered wire gets its own tag
                        // type and is dropped from the main set, so the main name carries only
                        // wires of the main size.
                        if (wiresGround.Any())
                        {
                            SuperWire ground = wiresGround.First();
                            SuperWire wire = wiresOrdered.First();
                            if (ground.SizeName(true) != wire.SizeName(true))
                            {
                                wiresOrdered = wiresOrdered.Where(w => !w.IsTypeGround());
                                tagName = wiresGround.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                sizeName = wiresGround.First().SizeName(true);
                                wireName = wiresGround.First().GetName(true);

                                wireName += " " + tagName;
                                wireName += " " + sizeName;

                                wireName += " (" + panelName + ")";
                                wireName = UtilString.RemoveNotAllowCharacter(wireName);

                                familySymbolList.Add(WireFamilySymbolGetType(wireName));
                            }
                        }

                        // Same split for neutrals, compared against the first wire left after any
                        // ground removal.
                        if (wiresNeutral.Any())
                        {
                            SuperWire neutral = wiresNeutral.First();
                            SuperWire wire = wiresOrdered.First();
                            if (neutral.SizeName(true) != wire.SizeName(true))
                            {
                                wiresOrdered = wiresOrdered.Where(w => !w.IsTypeNeutral());
                                tagName = wiresNeutral.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                sizeName = wiresNeutral.First().SizeName(true);
                                wireName = wiresNeutral.First().GetName(true);

                                wireName += " " + tagName;
                                wireName += " " + sizeName;

                                wireName += " (" + panelName + ")";
                                wireName = UtilString.RemoveNotAllowCharacter(wireName);

                                familySymbolList.Add(WireFamilySymbolGetType(wireName));
                            }
                        }

                        // The tags of the remaining wires are concatenated with no separator, e.g.
                        // tags "F", "F" and "N" give "FFN"; this tag text is carried into the
                        // return-wire names below.
                        tagName = wiresOrdered.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                        sizeName = wiresOrdered.First().SizeName(true);
                        wireName = wiresOrdered.First().GetName(true);
                        wireNameISG = wiresOrdered.First().GetName(false);
                    }
                    // Return wires are grouped by NameReturn(true); the ReturnJoin setting picks
                    // one merged name or one name per group, and a false ReturnCircuit setting
                    // lets the prefix be cleared.
                    if (wiresReturn.Any())
                    {
                        var convertReturn = GlobalSetting.GlobalSettingConfig.WireTag.ReturnJoin(document);
                        var convertIsg = !GlobalSetting.GlobalSettingConfig.WireTag.ReturnCircuit(document);
                        var dicObjectReturn = wiresReturn
                            .GroupBy(e => e.NameReturn(true))
                            .ToDictionary(e => e.Key, f => f.ToList());

                        // With ReturnCircuit off and no tags from non-return wires, the name
                        // starts directly with the return key instead of the GetName(false)
                        // prefix.
                        if (convertIsg && tagName.Equals(string.Empty))
                        {
                            wireNameISG = "";
                        }

                        // All return groups merge into one name, and that name also takes the
                        // non-return tags already in tagName; no separate main name is emitted,
                        // because of the continue below.
                        if (convertReturn) // Convert return wires to single wire
                        {
                            wireName = wireNameISG;

                            string idCircuit = "";
                            foreach (var rt in dicObjectReturn)
                            {
                                wireName += rt.Key;

                                tagName += rt.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                            }

                            // Distinct circuit ids are joined per group, then the distinct group
                            // strings are joined again, e.g. groups with ids 101, 102 and 103 give
                            // "101,102,103"; the result is appended right after the closing
                            // parenthesis with no space.
                            idCircuit = dicObjectReturn
                                .Select(sw => sw.Value
                                    .Select(w => w.Circuit.Id.ToString())
                                    .Distinct()
                                    .Aggregate((a, b) => a + "," + b)
                                    )
                                .Distinct()
                                .Aggregate((a, b) => a + "," + b);


                            wireName += " " + tagName;
                            wireName += " " + sizeName;

                            wireName += " (" + panelName + ")";

                            wireName += idCircuit;

                            wireName = UtilString.RemoveNotAllowCharacter(wireName);

                            familySymbolList.Add(WireFamilySymbolGetType(wireName));

                            tagName = "";
                            continue;
                        }

                        // Each return group gets its own name; the first group also carries the
                        // non-return tags, and tagName is then reset, so later groups carry only
                        // their own tags and, with ReturnCircuit off, lose the prefix.
                        foreach (var rt in dicObjectReturn)
                        {
                            if (convertIsg && tagName.Equals(string.Empty))
                            {
                                wireNameISG = "";
                            }

                            wireName = wireNameISG + rt.Key;

                            tagName += rt.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);

                            var idCircuit = rt.Value
                                .Select(sw => sw.Circuit.Id.ToString())
                                .Distinct()
                                .Aggregate((a, b) => a + "," + b);

                            wireName += " " + tagName;
                            wireName += " " + sizeName;

                            wireName += " (" + panelName + ")";

                            wireName += idCircuit;

                            wireName = UtilString.RemoveNotAllowCharacter(wireName);

                            familySymbolList.Add(WireFamilySymbolGetType(wireName));
                            tagName = "";
                        }
                        // No separate main-wire name is emitted for groups that have return wires.
                        continue;
                    }

                    // Groups without return wires get one name in the form "name tags size
                    // (panel)".
                    wireName += " " + tagName;
                    wireName += " " + sizeName;

                    wireName += " (" + panelName + ")";
                    wireName = UtilString.RemoveNotAllowCharacter(wireName);

                    familySymbolList.Add(WireFamilySymbolGetType(wireName));
                }
            }
            // Names for which no tag type could be found or created yield null and are removed
            // here.
            familySymbolList = familySymbolList.Where(e => e != null).ToList();
            return familySymbolList;
        }


        /// <summary>
        /// Runs FamilySymbolWireConfigureDPlus on every tag type of both families inside one
        /// transaction, which the document regeneration in that method requires.
        /// </summary>
        internal void UpdateAllFamily(Document document, int minimalD = 0, int maximumD = MaximumD)
        {
            string title = "Update " + WireInUtil.WireInConduit;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(title);

                List<FamilySymbol> familySymbols = new List<FamilySymbol>();
                familySymbols.AddRange(document.GetFamilySymbols(BuiltInCategory.OST_MultiCategoryTags, WireInUtil.WireInConduit));
                familySymbols.AddRange(document.GetFamilySymbols(BuiltInCategory.OST_MultiCategoryTags, WireInUtil.DataInConduit));
                var countWires = familySymbols.Count();


                var title2 = title + $" {countWires}";

                Extensions.UpdaterDisposable.Run(title2, familySymbols,
                    tagType =>
                    {
                        FamilySymbolWireConfigureDPlus(document, tagType, minimalD, maximumD);
                    });


                transaction.Commit();
            }

        }

        /// <summary>
        /// Looks up a type with this exact name in the "WireInConduit" family and rewrites its
        /// parameters; otherwise it duplicates a type of that family and sets up its parameters and
        /// D. It returns null when the family has no type, and because it starts its own
        /// transaction it cannot be called while another transaction is open on the document.
        /// </summary>
        private FamilySymbol WireFamilySymbolGetType(string name)
        {
            var document = uiapp.ActiveUIDocument.Document;
            string familyName = "WireInConduit";

            FamilySymbol tagType = document.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, familyName, name);

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Create/Duplicate FamilySymbol");

                transaction.Rename();

                if (tagType == null)
                {
                    tagType = document.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, familyName);
                    var circuit = WireGetCircuitByFamilyName(name);
                    // The circuit token is empty when the name starts with the separator, e.g. "
                    // FN 2.5 (P1)", and then no type is created, so null is returned.
                    if (circuit != "" && tagType != null)
                    {
                        tagType = tagType.Duplicate(name) as FamilySymbol;
                        FamilySymbolWireConfigureParameterByName(tagType, name);
                        // A new type's D is swept from 0.
                        FamilySymbolWireConfigureDPlus(document, tagType, 0, MaximumD);
                    }
                }
                else
                {
                    FamilySymbolWireConfigureParameterByName(tagType, name);
                }

                transaction.Commit();
            }

            return tagType;
        }

        /// <summary>
        /// Sets the default multi-category tag type only when the document has none, so an existing
        /// choice is kept.
        /// </summary>
        private void SetDefaultFamilyTypeMultiCategory(Document doc, FamilySymbol tagType)
        {
            var id = new ElementId(BuiltInCategory.OST_MultiCategoryTags);
            if (doc.GetDefaultFamilyTypeId(id).Equals(ElementId.InvalidElementId))
            {
                doc.SetDefaultFamilyTypeId(id, tagType.Id);
            }
        }

        #region Support
        /// <summary>
        /// Returns the text before the first separator, e.g. "C1 FNT 2.5 (P1)" gives "C1", and the
        /// whole name when it holds no separator.
        /// </summary>
        private string WireGetCircuitByFamilyName(string name)
        {
            return name.Split(ConstWireSplit)[0];
        }

        /// <summary>
        /// Values parsed from a composed name that are written to the tag type's same-named
        /// parameters; D is the total count of the type letters.
        /// </summary>
        public class WireInConduitParameter
        {
            public string Panel { get; set; }
            public string Circuit { get; set; }
            public string Size { get; set; }
            public int F { get; set; }
            public int N { get; set; }
            public int T { get; set; }
            public int R { get; set; }
            public int P { get; set; }
            public int C { get; set; }
            public int D { get; set; }

            public WireInConduitParameter(string name)
            {
                SetFamilyName(name);
            }

            /// <summary>
            /// Parses "C1 FFNT 2.5 (P1)" into Circuit "C1" and Size "2.5", with "--" in the size
            /// turned back into a space, and F=2, N=1, T=1, D=4. Letters are counted as split parts
            /// minus one, so "FFNT".Split('F') gives three parts and F=2. Panel comes from the last
            /// parenthesized part of the tokens after the third, with ParenthesesRemove applied. A
            /// name with fewer than three tokens throws, and the error is wrapped with the name;
            /// the return value is always false.
            /// </summary>
            private bool SetFamilyName(string name)
            {
                char split = ConstWireSplit;
                Circuit = "";
                Size = "";
                F = 0;
                N = 0;
                T = 0;
                R = 0;
                P = 0;
                Panel = "";
                string parentheses;

                string[] split1 = name.Split(split);
                try
                {
                    var circuitName = split1[0];
                    var typeName = split1[1];
                    var sizeName = split1[2].Replace("--", " ");

                    Circuit = circuitName;
                    Size = sizeName;

                    string text = String.Join(split.ToString(), split1.Skip(3));

                    text.ParenthesesLast(out parentheses);

                    Panel = parentheses;
                    Panel = Panel.ParenthesesRemove();

                    F = typeName.Split('F').Length - 1;
                    N = typeName.Split('N').Length - 1;
                    T = typeName.Split('T').Length - 1;
                    R = typeName.Split('R').Length - 1;
                    P = typeName.Split('P').Length - 1;
                    C = typeName.Split('C').Length - 1;
                    D = F + N + T + R + P + C;

                }
                catch (Exception e)
                {
                    throw new Exception("Invalid WireInConduit name: " + name, e);
                }

                return false;
            }
        }

        /// <summary>
        /// Each value is written only when the type has a parameter of that name; when P or C is
        /// missing, its count is added to R, so R must be set after both, e.g. P=1 with no C
        /// parameter, C=2 and R=0 writes R=3.
        /// </summary>
        private void FamilySymbolWireConfigureParameterByName(FamilySymbol tagType, string name)
        {
            WireInConduitParameter wireInConduit = new WireInConduitParameter(name);
            var parameter = tagType.LookupParameter("Circuit");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.Circuit);
            }

            parameter = tagType.LookupParameter("Size");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.Size);
            }

            parameter = tagType.LookupParameter("F");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.F);
            }
            parameter = tagType.LookupParameter("N");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.N);
            }
            parameter = tagType.LookupParameter("T");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.T);
            }
            parameter = tagType.LookupParameter("P");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.P);
            }
            else
            {
                wireInConduit.R += wireInConduit.P;
            }
            parameter = tagType.LookupParameter("C");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.C);
            }
            else
            {
                wireInConduit.R += wireInConduit.C;
            }
            parameter = tagType.LookupParameter("R");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.R);
            }

            parameter = tagType.LookupParameter("Panel");
            if (parameter != null)
            {
                parameter.Set(wireInConduit.Panel);
            }
        }
        /// <summary>
        /// Sets D to minimalD - 1 and records the tag width, then raises D by one per step up to
        /// maximumD + 1 times and stops at the first value whose width differs. With minimalD 0 and
        /// no change, D ends at maximumD. Regenerate runs before each measurement so the bounding
        /// box reflects the new D, and widths are compared exactly.
        /// </summary>
        internal static void FamilySymbolWireConfigureDPlus(Document document, FamilySymbol tagType, int minimalD = 0, int maximumD = MaximumD)
        {
            int index = minimalD - 1;

            var parameter = tagType.LookupParameter("D");

            if (parameter != null)
            {
                parameter.Set(index);
                document.Regenerate();

                int maximum = maximumD;

                var boundingBox = tagType.get_BoundingBox(null);
                var size = boundingBox.Max - boundingBox.Min;
                var width = size.X;

                for (int i = 0; i <= maximum; i++)
                {
                    index++;
                    parameter.Set(index);
                    document.Regenerate();
                    boundingBox = tagType.get_BoundingBox(null);
                    size = boundingBox.Max - boundingBox.Min;
                    if (width != size.X)
                        break;
                }

            }
        }
        #endregion
    }
}

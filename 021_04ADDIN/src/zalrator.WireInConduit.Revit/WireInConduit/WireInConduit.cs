/*
 * Builds and maintains Revit multi-category tag types in the WireInConduit family, one type per
 * wire bundle, so that each type's name and integer parameters describe the circuit, phase
 * letters, conductor size and panel. SelectPowerFamilySymbol groups wires by electrical system,
 * composes names of the form "Circuit Phases Size (Panel)", and passes each one to
 * WireFamilySymbolGetType, which finds or duplicates a matching type inside its own transaction.
 * WireInConduitParameter parses such a name back into counts,
 * FamilySymbolWireConfigureParameterByName writes them onto the type, and
 * FamilySymbolWireConfigureDPlus searches for a D value that keeps the tag at least as wide as it
 * was. UpdateAllFamily reruns that sizing for every type of the two tag families in one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit;

internal class WireInConduit
{
    private readonly UIApplication uiapp;
    /// <summary>
    /// Separator between the parts of a tag type name; the builder, WireGetCircuitByFamilyName and
    /// the parser all depend on it matching the spaces inserted between circuit, phases, size and
    /// panel.
    /// </summary>
    private const char ConstWireSplit = ' ';
    internal const int MaximumD = 32;
    public WireInConduit(UIApplication _uiapp)
    {
        this.uiapp = _uiapp;
    }
    public void Execute()
    {
        Api.Check();
        Log.ShowAbout();
    }
    /// <summary>
    /// Returns one tag type per name it builds, so a single electrical system can yield several
    /// types: one for a ground or neutral of different size, one for the main conductors, and one
    /// or more for return wires. Names that resolve to no type are dropped at the end.
    /// </summary>
    public IEnumerable<FamilySymbol> SelectPowerFamilySymbol(List<SuperWire> powerWires)
    {
        var document = uiapp.ActiveUIDocument.Document;
        List<FamilySymbol> listTagTypeMulti = new List<FamilySymbol>();
        // Wires are bucketed by electrical system so that every name below is built from the wires
        // of one circuit only.
        var groupElectricalSystem = powerWires.GroupBy(e => e.ElectricalSystem.Id).ToDictionary(e => e.Key, f => f.ToList());

        using (var progress = new UpdaterDisposable("Wire", groupElectricalSystem.Count, false))
        {
            // Groups are handled in order of the first wire's circuit name after InsertSpace, so
            // the returned list follows that order; the progress bar advances once per group.
            foreach (var item in groupElectricalSystem.OrderBy(e => UtilString.InsertSpace(e.Value.First().GetName(true), 5)))
            {
                progress.Update();

                ElementId electricalSystemID = item.Key;
                var wires = item.Value;

                var elec = document.GetElement(electricalSystemID) as ElectricalSystem;
                if (elec != null)
                {
                    var shareCheck = elec.GetWireShareGround();
                }

                var wFirst = wires.First();

                string nameCircuit = wFirst.GetName(true);
                string nameCircuitExt = wFirst.GetName(false);
                string nameEnd = "";
                string nameSize = wFirst.SizeName(true);
                string panelName = wFirst.GetPanelName();

                var pWires = wires.OrderBy(w => w.Type);

                // Both filters are deferred LINQ queries over the Type-ordered list, so First() on
                // them picks the lowest Type.
                var pWiresNotReturn = pWires.Where(w => !w.IsTypeReturn());
                var pWiresReturn = wires.Where(w => w.IsTypeReturn());

                // These two queries are bound to the unfiltered pWiresNotReturn query object;
                // reassigning pWiresNotReturn later does not change them.
                var pWiresNeutral = pWiresNotReturn.Where(w => w.IsTypeNeutral());
                var pWiresGround = pWiresNotReturn.Where(w => w.IsTypeGround());



                var pgwire = document.GetElement(electricalSystemID) as ElectricalSystem;
                // In "join" mode, every non-return wire goes into a single tag and no separate
                // ground, neutral or return tags are made.
                if (pgwire != null && pgwire.WireType.ModelParameter().ToLower() == "join" && pWiresNotReturn.Any())
                {
                    // Phases Name
                    nameEnd = pWiresNotReturn.Select(w => w.TagName()).Aggregate((a, b) => a + b);

                    // Size Name
                    nameSize = pWiresNotReturn.Select(w => w.SizeName(false)).Distinct().Aggregate((a, b) => a + "+" + b);

                    nameCircuit = pWiresNotReturn.First().GetName(true);

                    // Size Tag Material
                    nameSize = pWiresNotReturn.First().AddTagMaterialName(nameSize);

                    // Circuit(Phases)SizeMaterial(Panel)
                    nameCircuit = nameCircuit + " " + nameEnd;
                    // With circuit "1", phases "FFN", size "2.5" and panel "QD1", the name becomes
                    // "1 FFN 2.5 (QD1)" before disallowed characters are stripped.
                    nameCircuit = nameCircuit + " " + nameSize;
                    nameCircuit = nameCircuit + " (" + panelName + ")";

                    nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                    listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));
                }
                else
                {
                    if (pWiresNotReturn.Any())
                    {
                        // A ground whose size differs from the first non-return wire gets its own
                        // tag and is removed from the main bundle; if the sizes match, it stays in
                        // the bundle.
                        if (pWiresGround.Any())
                        {
                            var pWGround = pWiresGround.First();
                            var pWOther = pWiresNotReturn.First();
                            if (pWGround.SizeName(true) != pWOther.SizeName(true))
                            {
                                pWiresNotReturn = pWiresNotReturn.Where(w => !w.IsTypeGround());

                                nameEnd = pWiresGround.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                nameSize = pWiresGround.First().SizeName(true);
                                nameCircuit = pWiresGround.First().GetName(true);

                                nameCircuit = nameCircuit + " " + nameEnd;
                                nameCircuit = nameCircuit + " " + nameSize;
                                nameCircuit = nameCircuit + " (" + panelName + ")";

                                nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                                listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));
                            }
                        }
                        if (pWiresNeutral.Any())
                        {
                            var pWNeutral = pWiresNeutral.First();
                            // Uses pWiresNotReturn after any ground removal above, so the neutral
                            // is compared against the first remaining wire.
                            var pWOther = pWiresNotReturn.First();
                            if (pWNeutral.SizeName(true) != pWOther.SizeName(true))
                            {
                                pWiresNotReturn = pWiresNotReturn.Where(w => !w.IsTypeNeutral());

                                nameEnd = pWiresNeutral.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                nameSize = pWiresNeutral.First().SizeName(true);
                                nameCircuit = pWiresNeutral.First().GetName(true);

                                nameCircuit = nameCircuit + " " + nameEnd;
                                nameCircuit = nameCircuit + " " + nameSize;
                                nameCircuit = nameCircuit + " (" + panelName + ")";

                                nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                                listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));
                            }
                        }

                        // The main bundle's name parts are only prepared here; the tag is created
                        // either in the no-return branch or merged into the first return tag
                        // below.
                        nameEnd = pWiresNotReturn.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                        nameSize = pWiresNotReturn.First().SizeName(true);
                        nameCircuit = pWiresNotReturn.First().GetName(true);
                        nameCircuitExt = pWiresNotReturn.First().GetName(false);
                    }

                    if (pWiresReturn.Any())
                    {

                        bool JoinReturnTag = GlobalSettingConfig.WireTag.ReturnJoin(document);
                        // TagReturnkCircuit is true when the ReturnCircuit setting is off.
                        bool TagReturnkCircuit = !GlobalSettingConfig.WireTag.ReturnCircuit(document);

                        // Get Return Group By CircuitID
                        var returnCircuit = pWiresReturn
                            .GroupBy(e => e.NameReturn(true))
                            .ToDictionary(e => e.Key, f => f.ToList());

                        // When no phase letters were gathered from non-return wires, the extended
                        // circuit name is cleared, so return tags are named from the return group
                        // key alone.
                        if (TagReturnkCircuit && nameEnd.Equals(string.Empty))
                        {
                            nameCircuitExt = "";
                        }

                        // Joined mode makes one tag for all return groups, appending each group
                        // key to the circuit part and each group's tag letters to the phases part.
                        if (JoinReturnTag)
                        {
                            nameCircuit = nameCircuitExt;
                            foreach (var item1 in returnCircuit)
                            {
                                nameCircuit += item1.Key;
                                nameEnd += item1.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                            }

                            // Ids are made distinct inside each group and again across groups,
                            // e.g. groups with ids {101, 101} and {102} give "101,102".
                            var circuitNumber =
                                returnCircuit
                                .Select(sw => sw.Value
                                        .Select(w => w.Circuit.Id.ToString())
                                        .Distinct()
                                        .Aggregate((a, b) => a + "," + b))
                                .Distinct()
                                .Aggregate((a, b) => a + "," + b);

                            nameCircuit = nameCircuit + " " + nameEnd;
                            nameCircuit = nameCircuit + " " + nameSize;
                            nameCircuit = nameCircuit + " (" + panelName + ")";

                            // The circuit ids follow the closing parenthesis with no space, e.g.
                            // "(QD1)101,102".
                            nameCircuit += circuitNumber;

                            nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                            listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));

                            //End
                            nameEnd = "";
                        }
                        else
                        {
                            // One tag per return group. Because nameEnd still holds the main
                            // bundle's letters on the first pass and is reset after each tag, only
                            // the first return tag also carries the non-return phases.
                            foreach (var returnCircuitGroup in returnCircuit)
                            {
                                if (TagReturnkCircuit && nameEnd.Equals(string.Empty))
                                {
                                    nameCircuitExt = "";
                                }

                                nameCircuit = nameCircuitExt + returnCircuitGroup.Key;
                                // Appends rather than assigns, so the first group's tag name keeps
                                // the non-return letters prepared above.
                                nameEnd += returnCircuitGroup.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                var circuitNumber =
                                    returnCircuitGroup.Value.Select(w => w.Circuit.Id.ToString()).Distinct().Aggregate((a, b) => a + "," + b);

                                nameCircuit = nameCircuit + " " + nameEnd;
                                nameCircuit = nameCircuit + " " + nameSize;
                                nameCircuit = nameCircuit + " (" + panelName + ")";

                                nameCircuit += circuitNumber;
                                nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                                listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));

                                //End
                                nameEnd = "";
                            }
                        }
                    }
                    else
                    {
                        // Without return wires, the prepared main bundle becomes its own tag.
                        nameCircuit = nameCircuit + " " + nameEnd;
                        nameCircuit = nameCircuit + " " + nameSize;
                        nameCircuit = nameCircuit + " (" + panelName + ")";

                        nameCircuit = UtilString.RemoveNotAllowCharacter(nameCircuit);

                        listTagTypeMulti.Add(WireFamilySymbolGetType(nameCircuit));
                    }
                }
            }
        }

        // Remove Null and return
        listTagTypeMulti = listTagTypeMulti.Where(e => e != null).ToList();

        return listTagTypeMulti;
    }

    /// <summary>
    /// Opens one transaction around the whole batch; FamilySymbolWireConfigureDPlus calls
    /// Regenerate, which Revit only permits while a transaction is open.
    /// </summary>
    internal void UpdateAllFamily(Document document, int minimalD = 0, int maximumD = 32)
    {
        using var transaction = new Transaction(document);
        var name = $"Update {WireInUtil.WireInConduit}";
        transaction.Start(name);

        var familyTags = new List<FamilySymbol>();
        // Collects the types of both the WireInConduit and the DataInConduit tag families, so both
        // are resized with the same D range.
        familyTags.AddRange(document.GetFamilySymbols(BuiltInCategory.OST_MultiCategoryTags, WireInUtil.WireInConduit));
        familyTags.AddRange(document.GetFamilySymbols(BuiltInCategory.OST_MultiCategoryTags, WireInUtil.DataInConduit));

        var count = familyTags.Count();

        UpdaterDisposable.Run(name + $" {count}", familyTags, (tagType) => 
        {
            FamilySymbolWireConfigureDPlus(document, tagType, minimalD, maximumD);
        });

        transaction.Commit();
    }

    /// <summary>
    /// Returns an existing type with this exact name, or a new duplicate of a type from the
    /// WireInConduit family. Returns null when that family has no type at all, or when the name's
    /// circuit part is empty; the caller filters these out.
    /// </summary>
    private FamilySymbol WireFamilySymbolGetType(string name)
    {
        var document = uiapp.ActiveUIDocument.Document;
        var WireInConduitTag = "WireInConduit";
        var tagType = document.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, WireInConduitTag, name);

        using (var transaction = new Transaction(document))
        {
            transaction.Start("Create/Duplicate FamilySymbol");
            transaction.Rename();

            if (tagType == null)
            {
                tagType = document.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, WireInConduitTag);
                // A name that starts with the separator has an empty circuit part, so no type is
                // duplicated for it.
                if (WireGetCircuitByFamilyName(name) != "" && tagType != null)
                {
                    tagType = tagType.Duplicate(name) as FamilySymbol;
                    FamilySymbolWireConfigureParameterByName(tagType, name);
                    // Only newly duplicated types have D fitted; an existing type gets its
                    // name-derived parameters refreshed but keeps its D.
                    FamilySymbolWireConfigureDPlus(document, tagType);
                }
            }
            else
            {
                // Configure WireTag Parameters
                FamilySymbolWireConfigureParameterByName(tagType, name);
            }
            transaction.Commit();
        }
        return tagType;
    }

    /// <summary>
    /// Assigns tagType as the document's default multi-category tag type only when no default is
    /// set yet, leaving an existing choice alone.
    /// </summary>
    private void SetDefaultFamilyTypeMultiCategory(Document doc, FamilySymbol tagType)
    {
        var multiCategory = new ElementId(BuiltInCategory.OST_MultiCategoryTags);
        if (doc.GetDefaultFamilyTypeId(multiCategory).Equals(ElementId.InvalidElementId))
        {
            doc.SetDefaultFamilyTypeId(multiCategory, tagType.Id);
        }
    }

    /// <summary>
    /// Text before the first separator, i.e. the circuit part of a composed name; empty if the name
    /// starts with a space.
    /// </summary>
    private string WireGetCircuitByFamilyName(string name)
    {
        string returnValue = name.Split(ConstWireSplit)[0];
        return returnValue;
    }

    /// <summary>
    /// Writes each parsed value only to parameters the type actually has. P and C counts are folded
    /// into R when the type lacks P or C, so R must be written after both, e.g. phases "PC" on a
    /// type without P and C gives R = 2.
    /// </summary>
    private void FamilySymbolWireConfigureParameterByName(FamilySymbol tagType, string name)
    {
        WireInConduitParameter wiPar = new WireInConduitParameter(name);

        var item = tagType.LookupParameter("Circuit");
        if (item != null)
            item.Set(wiPar.Circuit);

        item = tagType.LookupParameter("Size");
        if (item != null)
            item.Set(wiPar.Size);

        item = tagType.LookupParameter("F");
        if (item != null)
            item.Set(wiPar.F);

        item = tagType.LookupParameter("N");
        if (item != null)
            item.Set(wiPar.N);

        item = tagType.LookupParameter("T");
        if (item != null)
            item.Set(wiPar.T);

        item = tagType.LookupParameter("P");
        if (item != null)
            item.Set(wiPar.P);
        else
            wiPar.R += wiPar.P;

        item = tagType.LookupParameter("C");
        if (item != null)
            item.Set(wiPar.C);
        else
            wiPar.R += wiPar.C;

        item = tagType.LookupParameter("R");
        if (item != null)
            item.Set(wiPar.R);

        item = tagType.LookupParameter("Panel");
        if (item != null)
            item.Set(wiPar.Panel);
    }

    /// <summary>
    /// Needs a type with a "D" parameter and an open transaction. D starts at minimalD (clamped to
    /// at least 0) and stays there unless a larger value in [minimalD, maximumD) is found.
    /// </summary>
    internal static void FamilySymbolWireConfigureDPlus(Document document, FamilySymbol tagType, int minimalD = 0, int maximumD = 32)
    {
        if (minimalD < 0)
            minimalD = 0;

        var item = tagType.LookupParameter("D");
        item.Set(minimalD);
        document.Regenerate();

        // Width of the type at D = minimalD is the target that later candidates must reach.
        var bboxOrigin = tagType.get_BoundingBox(null);
        var sizeOrigin = bboxOrigin.Max - bboxOrigin.Min;

        // Sums every integer parameter of the type, including D itself and the wire counts; only
        // for the WireInConduit family is this reduced by 3 and floored at 0 to give the conduit
        // offset passed to the bounding-box service.
        var telementsConduits = tagType.ParametersMap.OfType<Parameter>().Where(p => p.StorageType == StorageType.Integer).Sum(e => e.AsInteger());

        int offsetConduits = 0;
        if (tagType.FamilyName == WireInUtil.WireInConduit)
        {
            offsetConduits = telementsConduits - 3;
            if (offsetConduits < 0)
                offsetConduits = 0;
        }


        // Scans D upward and stops at the first value whose computed width reaches the original
        // width, within a 1e-9 tolerance.
        for (int i = minimalD; i < maximumD; i++)
        {
            var bbox = FamilySymbolParameterBoundingBoxService.Instance.Get(tagType, i, offsetConduits);
            var bboxSize = bbox.Max - bbox.Min;

            if (sizeOrigin.X - 1e-9 <= bboxSize.X)
            {
                // If the first candidate already fits, D is set to that value and nothing more is
                // measured.
                if(i == minimalD)
                {
                    item.Set(i);
                    return;
                }
                // Redo last
                item.Set(i - 1);
                // Regenerates at D = i - 1 so that the real bounding box can be read for the
                // smaller value.
                document.Regenerate();

                // Check Diff
                var bboxOriginSmall = tagType.get_BoundingBox(null);
                var sizeOriginSmall = bboxOriginSmall.Max - bboxOriginSmall.Min;

                var bboxSmall = FamilySymbolParameterBoundingBoxService.Instance.Get(tagType, i - 1, offsetConduits);
                var bboxSmallSize = bboxSmall.Max - bboxSmall.Min;

                // diffSize is the width step from D = i - 1 to D = i according to the service; the
                // remaining gap to the original width is compared with half that step to choose
                // between i + 1 and i.
                var diffSize = bboxSize.X - bboxSmallSize.X;
                if (sizeOrigin.X - sizeOriginSmall.X - 1e-9 <= diffSize / 2)
                {
                    item.Set(i + 1);
                }
                else
                {
                    item.Set(i);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Holds the values parsed from a composed tag type name; D is the total of the six letter
    /// counts.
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

        private bool SetFamilyName(string name)
        {
            char splitWire = ConstWireSplit;
            Circuit = "";
            Size = "";
            F = 0;
            N = 0;
            T = 0;
            R = 0;
            P = 0;
            Panel = "";
            string panelFamilyName;

            var splitSpace = name.Split(splitWire);
            try
            {
                var circuitName = splitSpace[0];
                var circuitPhases = splitSpace[1];
                // A double hyphen in the size part becomes a space, since a real space would split
                // the name.
                var circuitSize = splitSpace[2].Replace("--", " ");

                Circuit = circuitName;
                Size = circuitSize;
                // Everything from the fourth part on is rejoined, so a panel part that contains
                // spaces survives the split; its last parenthesised text, without the parentheses,
                // becomes Panel.
                var panelName = string.Join(splitWire.ToString(), splitSpace.Skip(3));

                UtilString.ParenthesesLast(panelName, out panelFamilyName);
                Panel = panelFamilyName;
                Panel = UtilString.ParenthesesRemove(Panel);

                // Counts the occurrences of each letter through the number of pieces minus one,
                // e.g. "FFN" gives F = 2 and N = 1.
                F = circuitPhases.Split('F').Length - 1;
                N = circuitPhases.Split('N').Length - 1;
                T = circuitPhases.Split('T').Length - 1;
                R = circuitPhases.Split('R').Length - 1;
                P = circuitPhases.Split('P').Length - 1;
                C = circuitPhases.Split('C').Length - 1;

                D = F + N + T + R + P + C;
            }
            catch (Exception ex)
            {
                // Names with fewer than three space-separated parts fail on the indexing above and
                // are rethrown with the name attached.
                throw new Exception("Invalid WireInConduit name: " + name, ex);
            }

            return false;
        }
    }

}

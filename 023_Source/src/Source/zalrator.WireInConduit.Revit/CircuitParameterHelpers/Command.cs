/*
 * Builds electrical circuit tag types from groups of wires and sizes each tag to its text.
 * CreateFamilySymbols groups wires by electrical system and composes one or more type names per
 * group from wire tags, sizes and the panel name. It passes each name to GetOrCreateFamilySymbol,
 * which reuses or duplicates a circuit tag type in its own transaction. ApplyWireNameParameters
 * then writes values that WireNameParser reads back out of that same name, so the name layout and
 * the parser must stay in step. FitBoundingBoxIndex sets the size index both for newly created
 * types and in the bulk ApplyToFamilySymbols pass.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Resources;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Holds only the UI application, so every method works on whichever document is active at the
    /// time of the call.
    /// </summary>
    internal class WireFamilyGenerator
    {
        /// <summary>
        /// The active document is read from this on each call, not cached, so a document switch
        /// between calls takes effect immediately.
        /// </summary>
        private Autodesk.Revit.UI.UIApplication uiApp3com;
        /// <summary>
        /// GetFirstWord splits on this character, and WireNameParser splits on the same literal
        /// space, so the two agree on word boundaries.
        /// </summary>
        private const char NameSeparator = ' ';
        /// <summary>
        /// Exclusive upper bound of the size-index search in FitBoundingBoxIndex, and its default
        /// when no end is given.
        /// </summary>
        internal const int MaxSearchIndex = 32;

        public WireFamilyGenerator(UIApplication uiApp)
        {
            uiApp3com = uiApp;
        }

        public void ShowAbout()
        {
            LicenseChecker.HasLicense();

            zalrator.WireInConduit.Log.ShowAbout();
        }

        /// <summary>
        /// FamilySymbol List
        /// </summary>
        public IEnumerable<FamilySymbol> CreateFamilySymbols(List<zalrator.WireInConduit.SuperWire> superWires)
        {
            Document doc = uiApp3com.ActiveUIDocument.Document;
            List<FamilySymbol> familySymbolList = new List<FamilySymbol>();
            // Each electrical system becomes one dictionary entry, so all wires of a circuit are
            // named together and no circuit is processed twice.
            var groups = superWires
                    .GroupBy(x => x.ElectricalSystem.Id)
                    .ToDictionary(g => g.Key, g => g.ToList());

            using (var progress = new ProgressDialog(StringTable.Text105(), groups.Count, false))
            {
                // Groups are processed in the order of the PadLeftTo result (width 5) of the first
                // wire's name, which also fixes the order of the returned list.
                foreach (var group in groups.OrderBy(x => StringExtensions.PadLeftTo(x.Value.First().GetName(true), 5)))
                {
                    progress.D();

                    ElementId circuito = group.Key;
                    List<zalrator.WireInConduit.SuperWire> superWireGroup = group.Value;
                    doc.GetElement(circuito);

                    if (doc.GetElement(circuito) is ElectricalSystem electricalSystem)
                    {
                        ElectricalSystemExtensions.IsWireTypeValid(electricalSystem);
                    }

                    // These start from the group's first wire and are overwritten below depending
                    // on which wire kinds are present.
                    var name = superWireGroup.First().GetName(true);
                    var nameWire = superWireGroup.First().GetName(false);
                    // bitolaString begins as StringTable.Text9(); it only receives tag text once
                    // data or return wires are found.
                    var bitolaString = StringTable.Text9();
                    var bitolaString2 = superWireGroup.First().SizeName(true);
                    var panelName = superWireGroup.First().GetPanelName();

                    // These are deferred LINQ queries, re-evaluated on each use, so reassigning
                    // superWireGroupData below narrows later results. superWireGroupDataReturn was
                    // built from the original sequence, so the narrowing does not change it.
                    var superWireGroupData = superWireGroup.OrderBy(x => x.Type).Where(x => !x.IsTypeReturn());
                    var superWireGroupReturn = superWireGroup.Where(x => x.IsTypeReturn());
                    // Despite its name, this holds the neutral wires among the non-return ones.
                    var superWireGroupDataReturn = superWireGroupData.Where(x => x.IsTypeNeutral());
                    var superWireGroupGround = superWireGroupData.Where(x => x.IsTypeGround());

                    // For this wire type, one type name covers all non-return wires of the
                    // circuit, with every distinct size joined. The group then skips all the
                    // splitting below, and its return wires produce no type.
                    if (doc.GetElement(circuito) is ElectricalSystem electricalSystem2 && WireTypeExtensions.GetWireTypeExtra(electricalSystem2.WireType).ToLower() == StringTable.Text114())
                    {
                        bitolaString = string.Concat(
                            superWireGroupData.Select(x => x.TagName()));
                        bitolaString2 = string.Join(StringTable.Text132(),
                            superWireGroupData.Select(x => x.SizeName(false)).Distinct());
                        name = superWireGroupData.First().GetName(true);
                        bitolaString2 = superWireGroupData.First().AddTagMaterialName(bitolaString2);

                        // The same four-step layout is used for every name: wire name, tags, size
                        // text, then panel name between Text115 and Text29. WireNameParser expects
                        // the tags as the second space-separated word.
                        name = name + StringTable.Text30() + bitolaString;
                        name = name + StringTable.Text30() + bitolaString2;
                        name = name + StringTable.Text115() + panelName + StringTable.Text29();

                        name = StringExtensions.RemoveForbiddenChars(name);

                        familySymbolList.Add(GetOrCreateFamilySymbol(name));

                        // Skips the ground, neutral and return handling for this circuit.
                        continue;
                    }

                    if (superWireGroupData.Any())
                    {
                        // Ground wires get their own type only when their size differs from the
                        // first data wire's size; with equal sizes they stay in the main data
                        // name.
                        if (superWireGroupGround.Any())
                        {
                            var superWire1 = (superWireGroupGround).First();
                            var superWire2 = (superWireGroupData).First();
                            if (superWire1.SizeName(true) != superWire2.SizeName(true))
                            {
                                // After the split, ground wires no longer contribute tags to the
                                // main data name built at the end of this block.
                                superWireGroupData = superWireGroupData.Where(x => !x.IsTypeGround());

                                bitolaString = string.Concat(
                                    superWireGroupGround.Select(x => x.TagName()));
                                bitolaString2 = superWireGroupGround.First().SizeName(true);

                                name = superWireGroupGround.First().GetName(true);

                                name = name + StringTable.Text30() + bitolaString;
                                name = name + StringTable.Text30() + bitolaString2;
                                name = name + StringTable.Text115() + panelName + StringTable.Text29();

                                name = StringExtensions.RemoveForbiddenChars(name);

                                familySymbolList.Add(GetOrCreateFamilySymbol(name));
                            }
                        }

                        // Neutrals are split off in the same way as ground, comparing against the
                        // first wire of the possibly already narrowed data sequence.
                        if (superWireGroupDataReturn.Any())
                        {
                            var superWire1 = (superWireGroupDataReturn).First();
                            var superWire2 = (superWireGroupData).First();
                            if (superWire1.SizeName(true) != superWire2.SizeName(true))
                            {
                                superWireGroupData = superWireGroupData.Where(x => !x.IsTypeNeutral());

                                bitolaString = string.Concat(
                                    superWireGroupDataReturn.Select(x => x.TagName()));
                                bitolaString2 = superWireGroupDataReturn.First().SizeName(true);

                                name = superWireGroupDataReturn.First().GetName(true);

                                name = name + StringTable.Text30() + bitolaString;
                                name = name + StringTable.Text30() + bitolaString2;
                                name = name + StringTable.Text115() + panelName + StringTable.Text29();

                                name = StringExtensions.RemoveForbiddenChars(name);

                                familySymbolList.Add(GetOrCreateFamilySymbol(name));
                            }
                        }

                        // The remaining data wires supply the tags, size and names that the return
                        // branch or the final else branch uses.
                        bitolaString = string.Concat(
                            superWireGroupData.Select(x => x.TagName()));
                        bitolaString2 = superWireGroupData.First().SizeName(true);
                        name = superWireGroupData.First().GetName(true);
                        nameWire = superWireGroupData.First().GetName(false);
                    }

                    // Return wires are grouped by their return name. Depending on the document's
                    // tag settings, all return groups go into one type or each group gets its own.
                    if (superWireGroupReturn.Any())
                    {
                        bool isGroupName = ParameterInitializer.TagSettingAccess.IsReturnJoin(doc);
                        bool isGroupWire = !ParameterInitializer.TagSettingAccess.IsReturnCircuit(doc);

                        var groupNames = superWireGroupReturn
                         .GroupBy(x => x.NameReturn(true))
                         .ToDictionary(g => g.Key, g => g.ToList());

                        // When no data wires set any tags, the wire prefix is replaced by
                        // StringTable.Text9().
                        if (isGroupWire && bitolaString.Equals(string.Empty))
                        {
                            nameWire = StringTable.Text9();
                        }

                        // Joined mode: one name holds the data prefix, every return group key and
                        // all their tags.
                        if (isGroupName)
                        {
                            name = nameWire;
                            foreach (var groupName in groupNames)
                            {
                                name += groupName.Key;

                                bitolaString += string.Concat(
                                    groupName.Value.Select(x => x.TagName()));
                            }

                            // Circuit ids are made distinct within each group and then across
                            // groups. For example, groups with ids {5,5} and {5} yield a single
                            // entry for 5.
                            var circuitIds = string.Join(StringTable.Text291(),
                            groupNames.Select(x => string.Join(StringTable.Text291(),
                                        x.Value.Select(w => w.Circuit.Id.ToString()).Distinct()))
                                    .Distinct()
                                    );

                            name = name + StringTable.Text30() + bitolaString;
                            name = name + StringTable.Text30() + bitolaString2;
                            name = name + StringTable.Text115() + panelName + StringTable.Text29();
                            name = name + circuitIds;

                            name = StringExtensions.RemoveForbiddenChars(name);

                            familySymbolList.Add(GetOrCreateFamilySymbol(name));

                            // Reset so the tags just used do not leak into a later use.
                            bitolaString = StringTable.Text9();
                        }
                        else
                        {
                            // Separate mode: the first group's name also carries the data wires'
                            // tags accumulated above. Later groups start from StringTable.Text9()
                            // because of the reset at the end of each pass.
                            foreach (var groupName in groupNames)
                            {
                                if (isGroupWire && bitolaString.Equals(string.Empty))
                                {
                                    nameWire = StringTable.Text9();
                                }

                                name = nameWire + groupName.Key;
                                bitolaString += string.Concat(
                                    groupName.Value.Select(x => x.TagName()));

                                var circuitIds = string.Join(StringTable.Text291(),
                                    groupName.Value.Select(x => x.Circuit.Id.ToString())
                                    .Distinct()
                                    );

                                name = name + StringTable.Text30() + bitolaString;
                                name = name + StringTable.Text30() + bitolaString2;
                                name = name + StringTable.Text115() + panelName + StringTable.Text29();
                                name = name + circuitIds;

                                name = StringExtensions.RemoveForbiddenChars(name);

                                familySymbolList.Add(GetOrCreateFamilySymbol(name));

                                bitolaString = StringTable.Text9();
                            }
                        }
                    }
                    else
                    {
                        // Without return wires, a single name is built from the data values chosen
                        // above.
                        name = name + StringTable.Text30() + bitolaString;
                        name = name + StringTable.Text30() + bitolaString2;
                        name = name + StringTable.Text115() + panelName + StringTable.Text29();

                        name = StringExtensions.RemoveForbiddenChars(name);

                        familySymbolList.Add(GetOrCreateFamilySymbol(name));
                    }
                }
            }

            // Drops null results that GetOrCreateFamilySymbol can return, so callers receive only
            // real symbols.
            familySymbolList = familySymbolList
                .Where(x => x != null)
                .ToList();

            return familySymbolList;
        }

        /// <summary>
        /// Fits the size parameter of the circuit tag types
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="start">Start Size</param>
        /// <param name="end">End Size</param>
        internal void ApplyToFamilySymbols(Document doc, int start = 0, int end = MaxSearchIndex)
        {
            using Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc);
            // The whole bulk resize runs in one transaction, so it commits or rolls back as a
            // unit.
            string name = StringTable.Text116() + TextResources.GetLabelOne();
            transaction.Start(name);

            List<FamilySymbol> list = new List<FamilySymbol>();
            // Symbols are collected for two labels of the circuit tag category and handled alike.
            list.AddRange(PartTypeResolver.C(doc, BuiltInCategory.OST_ElectricalCircuitTags, TextResources.GetLabelOne()));
            list.AddRange(PartTypeResolver.C(doc, BuiltInCategory.OST_ElectricalCircuitTags, TextResources.GetLabelThree()));

            int count = list.Count();
            // Every collected symbol goes to FitBoundingBoxIndex with the same start and end; the
            // title shows the symbol count.
            ProgressDialog.A(name + StringTable.Text30() + count, list, x => FitBoundingBoxIndex(doc, x, start, end));

            transaction.Commit();
        }

        /// <summary>
        /// Returns the existing type with this name, refreshing its parameters, or creates one by
        /// duplicating a type from the second resolver call. Each call opens and commits its own
        /// transaction.
        /// </summary>
        private FamilySymbol GetOrCreateFamilySymbol(string name)
        {
            Document doc = uiApp3com.ActiveUIDocument.Document;
            string text = StringTable.Text89();

            // Resolved before the transaction starts; a null result means the name must be
            // created.
            var fz = PartTypeResolver.A(doc, BuiltInCategory.OST_ElectricalCircuitTags, text, name);

            using Transaction trans2 = new Transaction(doc);
            trans2.Start(StringTable.Text117());

            TransactionHelpers.AppendMarker(trans2);

            // Duplicate, the parameter sets and the Regenerate inside FitBoundingBoxIndex all need
            // the transaction opened above.
            if (fz == null)
            {
                fz = PartTypeResolver.b(doc, BuiltInCategory.OST_ElectricalCircuitTags, text);

                //Produce Missing Type
                if (GetFirstWord(name) != StringTable.Text9())
                {
                    // New types are created only when the name's first word differs from
                    // StringTable.Text9(); otherwise the symbol from the second resolver call is
                    // returned unchanged.
                    fz = fz.Duplicate(name) as FamilySymbol;
                    ApplyWireNameParameters(fz, name);

                    // Only newly created types are resized here; existing types keep their size
                    // index.
                    FitBoundingBoxIndex(doc, fz, 0, MaxSearchIndex);
                }
            }
            else
            {
                // Existing types are refreshed, so counts and description follow the current name.
                ApplyWireNameParameters(fz, name);
            }

            trans2.Commit();

            return fz;
        }

        private void SetDefaultTagType(Document doc, FamilySymbol fz)
        {
            ElementId catId = new ElementId(BuiltInCategory.OST_ElectricalCircuitTags);
            if (doc.GetDefaultFamilyTypeId(catId).Equals(ElementId.InvalidElementId))
            {
                doc.SetDefaultFamilyTypeId(catId, fz.Id);
            }
        }

        /// <summary>
        /// Returns the text before the first space, or the whole name if it has none.
        /// </summary>
        private string GetFirstWord(string name)
        {
            return name.Split(NameSeparator)[0];
        }

        /// <summary>
        /// Each parameter is written only if the family defines it, since LookupParameter returns
        /// null otherwise.
        /// </summary>
        private void ApplyWireNameParameters(FamilySymbol fz, string name)
        {
            WireNameParser parser = new WireNameParser(name);

            Parameter wireTypeParameter = fz.LookupParameter(StringTable.Text118());
            if (wireTypeParameter != null)
            {
                ParameterHelper.A(wireTypeParameter).Set(parser.WireType);
            }

            Parameter labelParameter = fz.LookupParameter(StringTable.Text119());
            if (labelParameter != null)
            {
                ParameterHelper.A(labelParameter).Set(parser.Label);
            }

            Parameter countParameter = fz.LookupParameter(StringTable.Text108());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.HotCount);
            }

            countParameter = fz.LookupParameter(StringTable.Text112());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.NeutralCount);
            }

            countParameter = fz.LookupParameter(StringTable.Text113());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.TravelerCount);
            }

            countParameter = fz.LookupParameter(StringTable.Text109());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.PhaseCount);
            }
            else
            {
                // If the family has no phase parameter, phases are added to the return count
                // instead. For example, PhaseCount 2 and ReturnCount 1 give a return value of 3.
                parser.ReturnCount = parser.ReturnCount + parser.PhaseCount;
            }

            countParameter = fz.LookupParameter(StringTable.Text110());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.ConductorCount);
            }
            else
            {
                // Conductors are folded in the same way, so the return parameter must be set after
                // both checks.
                parser.ReturnCount = parser.ReturnCount + parser.ConductorCount;
            }

            countParameter = fz.LookupParameter(StringTable.Text111());
            if (countParameter != null)
            {
                ParameterHelper.A(countParameter).Set(parser.ReturnCount);
            }

            Parameter descriptionParameter = fz.LookupParameter(StringTable.Text62());
            if (descriptionParameter != null)
            {
                ParameterHelper.A(descriptionParameter).Set(parser.Description);
            }
        }

        /// <summary>
        /// Reads a type name back into a wire type (first word), count letters (second word), label
        /// (third word) and description (the rest).
        /// </summary>
        public class WireNameParser
        {
            public string Description { get; set; }
            public string WireType { get; set; }
            public string Label { get; set; }
            public int HotCount { get; set; }
            public int NeutralCount { get; set; }
            public int TravelerCount { get; set; }
            public int ReturnCount { get; set; }
            public int PhaseCount { get; set; }
            public int ConductorCount { get; set; }
            public int TotalCount { get; set; }

            public WireNameParser(string name)
            {
                this.Parse(name);
            }

            private bool Parse(string name)
            {
                char separator = ' ';
                this.WireType = StringTable.Text9();
                this.Label = StringTable.Text9();
                this.HotCount = 0;
                this.NeutralCount = 0;
                this.TravelerCount = 0;
                this.ReturnCount = 0;
                this.PhaseCount = 0;
                this.Description = StringTable.Text9();
                string description;
                // The name is split on single spaces, so a double space yields an empty part and
                // shifts later fields.
                string[] parts = name.Split(separator);
                try
                {
                    string wireType = parts[0];
                    string counts = parts[1];
                    string label = parts[2].Replace(
                        StringTable.Text99(),
                        StringTable.Text30());
                    this.WireType = wireType;
                    this.Label = label;
                    // The parts after the third are rejoined with spaces, so the description
                    // itself may contain spaces.
                    StringExtensions.SplitParenthetical(string.Join(separator.ToString(), ((IEnumerable<string>)parts).Skip(3)),
                        out description);
                    this.Description = description;
                    this.Description = StringExtensions.StripParens(this.Description);
                    // Each count is the number of times a case-sensitive letter occurs. For "FFN",
                    // splitting on 'F' gives three pieces, so HotCount is 2, and NeutralCount is
                    // 1.
                    this.HotCount = counts.Split('F').Length - 1;
                    this.NeutralCount = counts.Split('N').Length - 1;
                    this.TravelerCount = counts.Split('T').Length - 1;
                    this.ReturnCount = counts.Split('R').Length - 1;
                    this.PhaseCount = counts.Split('P').Length - 1;
                    this.ConductorCount = counts.Split('C').Length - 1;
                    this.TotalCount = this.HotCount + this.NeutralCount + this.TravelerCount + this.ReturnCount + this.PhaseCount + this.ConductorCount;
                }
                catch (System.Exception th)
                {
                    // A name with fewer than three parts fails on indexing. The rethrown
                    // exception's message ends with the full name and keeps the original as inner
                    // exception.
                    throw new System.Exception(
                        StringTable.gv() + name,
                        th
                        );
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the size parameter of the symbol to the index that fits its bounding box
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fz"></param>
        /// <param name="start">Start Size</param>
        /// <param name="end">End Size</param>
        internal static void FitBoundingBoxIndex(Document doc, FamilySymbol fz, int start = 0, int end = MaxSearchIndex)
        {
            // A negative start is clamped to 0. The symbol is measured at the start index and
            // compared with reference widths at later indices.
            if (start < 0) start = 0;
            Parameter parameter = fz.LookupParameter(StringTable.Text120());
            ParameterHelper.A(parameter).Set(start);

            // Regenerate is needed so the bounding box reflects the new size value.
            doc.Regenerate();
            BoundingBoxXYZ boundingBox = fz.get_BoundingBox(null);
            var vs = boundingBox.Max - boundingBox.Min;

            //Padding
            int padding = 0;
            //Add Padding In Qty File
            if (fz.FamilyName == TextResources.GetLabelOne())
            {
                // The sum covers every integer parameter, the size parameter just set to start
                // among them. For example, a sum of 5 gives padding 2.
                int countParameters = fz.ParametersMap.OfType<Parameter>()
                    .Where(x => x.StorageType == StorageType.Integer)
                    .Sum(x => x.AsInteger());
                if (countParameters > 3)
                {
                    padding = countParameters - 3;
                }
            }

            // If no index before end has a reference at least as wide, or if end is not above
            // start, the parameter stays at start.
            for (int i = start; i < end; i++)
            {
                var boundingBox2 = FamilySymbolParameterBoundingBoxService.Instance.Get(fz, i, padding);
                var vs2 = boundingBox2.Max - boundingBox2.Min;

                // The 1e-9 tolerance lets equal widths count as a match despite floating-point
                // noise.
                if (vs.X - 0.000000001 <= vs2.X)
                {
                    if (i == start)
                    {
                        parameter.Set(i);
                        break;
                    }

                    // The symbol is remeasured one index lower to see how much of the gap to the
                    // matched reference remains.
                    parameter.Set(i - 1);

                    doc.Regenerate();

                    boundingBox = fz.get_BoundingBox(null);
                    var vs5 = boundingBox.Max - boundingBox.Min;

                    var boundingBox3 = FamilySymbolParameterBoundingBoxService.Instance.Get(fz, i - 1, padding);
                    var vs3 = boundingBox3.Max - boundingBox3.Min;

                    // This is the width step between the references at i-1 and i.
                    var remaing = vs2.X - vs3.X;

                    // For example, with a width of 1.0 at start, reference widths 0.9 at i-1 and
                    // 1.1 at i, and a remeasured width of 0.95, the excess 0.05 is at most half
                    // the step (0.1), so i+1 is set; otherwise i is set.
                    if (vs.X - vs5.X - 0.000000001 <= remaing / 2)
                    {
                        parameter.Set(i + 1);
                    }
                    else
                    {
                        parameter.Set(i);
                    }

                    break;
                }
            }
        }
    }
}

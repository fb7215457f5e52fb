/*
 * Builds and maintains electrical circuit tag types whose type names encode a circuit's wires.
 * SelectPowerFamilySymbol groups wires by electrical system and composes names of the form
 * circuit, wire tag letters, size and "(panel)". It passes each name to WireFamilySymbolGetType,
 * which finds or duplicates a type in the WireInConduit tag family. The nested
 * WireInConduitParameter splits such a name back into circuit, size, panel and per-letter counts,
 * which are written onto the type's parameters, and FamilySymbolWireConfigureDPlus then steps the
 * D parameter until the tag's width changes. The static helpers read view-relative angles,
 * bounding-box sizes, conduit and cable tray runs, and tag types by family and type name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.Mvvm;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    class WireInConduit
    {
        private Autodesk.Revit.UI.UIApplication uiapp;
        /// <summary>
        /// Separator between the words of a composed type name; the same character is used when
        /// parsing the name back, so circuit, tag and size words must not contain it.
        /// </summary>
        const char ConstWireSplit = ' ';
        /// <summary>
        /// Default upper bound for how many D steps FamilySymbolWireConfigureDPlus tries above the
        /// starting value.
        /// </summary>
        internal const int MaximumD = 32;

        public WireInConduit(Autodesk.Revit.UI.UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }
        public void Execute()
        {
            Api.Check();
            Log.ShowAbout();
        }

        /// <summary>
        /// Returns one tag type per distinct wire combination, skipping any name for which no type
        /// could be found or created. Each type lookup commits its own transaction, so this must be
        /// called while no other transaction is open.
        /// </summary>
        public IEnumerable<FamilySymbol> SelectPowerFamilySymbol(List<SuperWire> powerWires)
        {
            Document document = uiapp.ActiveUIDocument.Document;

            List<FamilySymbol> familySymbols = new List<FamilySymbol>();

            // One entry per electrical system, so each circuit's wires are named together.
            var electricalSummaries = powerWires
                .GroupBy(e => e.ElectricalSystem.Id)
                .ToDictionary(e => e.Key, f => f.ToList());

            using (var updater = new Extensions.UpdaterDisposable("Wire", electricalSummaries.Count))
            {
                // Groups are processed in order of the first wire's name after InsertSpace(5),
                // which fixes the order of the returned list.
                foreach (var keyValuePair in electricalSummaries.OrderBy(e => e.Value.First().GetName(true).InsertSpace(5)))
                {
                    updater.Update();

                    var id = keyValuePair.Key;
                    var electricalWires = keyValuePair.Value;

                    var element = document.GetElement(id);
                    if (element is ElectricalSystem eSystem) eSystem.GetWireShareGround();

                    // The first wire supplies the default name, size and panel, used unchanged
                    // when no wire of the group is a non-return wire.
                    var SuperWire = electricalWires.First();


                    string name = SuperWire.GetName(true);
                    string nameIn = SuperWire.GetName(false);
                    string nameTag = "";

                    string size = SuperWire.SizeName(true);
                    string panel = SuperWire.GetPanelName();

                    // Non-return wires are ordered by Type so First() picks the same wire each
                    // run; the neutral and ground subsets below are taken from this ordered set
                    // and keep that order.
                    var electricalWiresWire = electricalWires.OrderBy(w => w.Type).Where(w => !w.IsTypeReturn());
                    var electricalWiresReturn = electricalWires.Where(w => w.IsTypeReturn());
                    var electricalWiresNeutral = electricalWiresWire.Where(w => w.IsTypeNeutral());
                    var electricalWiresGround = electricalWiresWire.Where(w => w.IsTypeGround());

                    var WireElement = document.GetElement(id) as ElectricalSystem;
                    // The comparison is lowercased, so "Join", "JOIN" and "join" all put every
                    // non-return wire of the system into one combined type.
                    if (WireElement is not null && WireElement.WireType.ModelParameter().ToLower() == "join" && electricalWiresWire.Any())
                    {
                        // Tag letters are concatenated without separators, e.g. tags "F", "N", "T"
                        // give "FNT", which the parameter parser later counts letter by letter.
                        nameTag = electricalWiresWire.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                        // Distinct sizes are joined with "+", e.g. sizes 2.5, 2.5, 1.5 give
                        // "2.5+1.5".
                        size = electricalWiresWire.Select(w => w.SizeName(false)).Distinct().Aggregate((a, b) => a + "+" + b);

                        name = electricalWiresWire.First().GetName(true);
                        size = electricalWiresWire.First().AddTagMaterialName(size);

                        name += $" {nameTag}";
                        name += $" {size}";
                        name += $" ({panel})";

                        name = name.RemoveNotAllowCharacter();
                        familySymbols.Add(WireFamilySymbolGetType(name));
                    }
                    else
                    {
                        if (electricalWiresWire.Any())
                        {
                            // A ground wire whose size differs from the first wire's size gets a
                            // type of its own and is removed from the main set; a ground of equal
                            // size stays in the main set's tag letters.
                            if (electricalWiresGround.Any())
                            {
                                var elG = electricalWiresGround.First();
                                var elC = electricalWiresWire.First();

                                // If the first wire is itself a ground, it is also the first
                                // ground, so the sizes match and nothing is removed.
                                if (elG.SizeName(true) != elC.SizeName(true))
                                {
                                    electricalWiresWire = electricalWiresWire.Where(w => !w.IsTypeGround());

                                    nameTag = electricalWiresGround.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                    size = electricalWiresGround.First().SizeName(true);

                                    name = electricalWiresGround.First().GetName(true);

                                    name += $" {nameTag}";
                                    name += $" {size}";
                                    name += $" ({panel})";

                                    name = name.RemoveNotAllowCharacter();
                                    familySymbols.Add(WireFamilySymbolGetType(name));
                                }
                            }

                            // Neutral wires are split off the same way, compared against the first
                            // wire left after any ground removal.
                            if (electricalWiresNeutral.Any())
                            {
                                var elN = electricalWiresNeutral.First();
                                var elW = electricalWiresWire.First();

                                if (elN.SizeName(true) != elW.SizeName(true))
                                {
                                    electricalWiresWire = electricalWiresWire.Where(w => !w.IsTypeNeutral());

                                    nameTag = electricalWiresNeutral.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                    size = electricalWiresNeutral.First().SizeName(true);

                                    name = electricalWiresNeutral.First().GetName(true);

                                    name += $" {nameTag}";
                                    name += $" {size}";
                                    name += $" ({panel})";

                                    name = name.RemoveNotAllowCharacter();
                                    familySymbols.Add(WireFamilySymbolGetType(name));
                                }
                            }

                            // The main type is composed from the wires still in the set; it is
                            // only added directly when there are no return wires, otherwise it is
                            // merged into the return type names below.
                            nameTag = electricalWiresWire.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                            size = electricalWiresWire.First().SizeName(true);

                            name = electricalWiresWire.First().GetName(true);
                            nameIn = electricalWiresWire.First().GetName(false);
                        }

                        if (electricalWiresReturn.Any())
                        {
                            // When returns are joined, all return groups share one type; otherwise
                            // each return group gets its own.
                            var JoinReturns = GlobalSettingConfig.WireTag.ReturnJoin(document);

                            //Circuit by Return
                            bool ReturnCircuit = !GlobalSettingConfig.WireTag.ReturnCircuit(document);
                            // Return wires are grouped by their return name, which becomes part of
                            // the type name.
                            var wireReturns = electricalWiresReturn.GroupBy(e => e.NameReturn(true))
                                .ToDictionary(e => e.Key, f => f.ToList());

                            if (ReturnCircuit && nameTag.Equals(string.Empty))
                                nameIn = string.Empty;//in : make circuit in first if

                            if (JoinReturns)
                            {
                                // Every return key and every return tag is appended to one name,
                                // after the tags of the main wires.
                                name = nameIn;
                                foreach (var wireReturn in wireReturns)
                                {
                                    name += wireReturn.Key;
                                    nameTag += wireReturn.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                }
                                // Circuit ids are made distinct within each group, joined with
                                // commas, then made distinct again across groups and joined, e.g.
                                // groups with ids {101, 102} and {103} give "101,102,103". The
                                // result is appended straight after "(panel)" without a space.
                                var nameCircuit = wireReturns.Select(sw => sw.Value.Select(w => w.Circuit.Id.ToString()).Distinct().Aggregate((a, b) => a + "," + b)).Distinct().Aggregate((a, b) => a + "," + b);

                                name += $" {nameTag}";
                                name += $" {size}";
                                name += $" ({panel})";
                                name += nameCircuit;
                                name = name.RemoveNotAllowCharacter();
                                familySymbols.Add(WireFamilySymbolGetType(name));

                                // Cleared so the next system starts with no leftover tag letters.
                                nameTag = "";
                            }
                            else
                            {
                                //in : make circuit in first if
                                foreach (var wireReturn in wireReturns)
                                {
                                    // From the second group on nameTag has been cleared, so with
                                    // ReturnCircuit set nameIn is dropped and only the first
                                    // return type carries the main circuit name.
                                    if (ReturnCircuit && nameTag.Equals(string.Empty))
                                        nameIn = string.Empty;

                                    name = nameIn + wireReturn.Key;

                                    // On the first group this extends the main wires' tag letters;
                                    // on later groups it holds only that group's tags, because
                                    // nameTag is reset at the end of each pass.
                                    nameTag += wireReturn.Value.Select(w => w.TagName()).Aggregate((a, b) => a + b);
                                    var nameCircuit = wireReturn.Value.Select(w => w.Circuit.Id.ToString()).Distinct().Aggregate((a, b) => a + "," + b);

                                    name += $" {nameTag}";
                                    name += $" {size}";
                                    name += $" ({panel})";
                                    name += nameCircuit;
                                    name = name.RemoveNotAllowCharacter();
                                    familySymbols.Add(WireFamilySymbolGetType(name));

                                    nameTag = "";
                                }
                            }
                        }
                        else
                        {
                            name += $" {nameTag}";
                            name += $" {size}";
                            name += $" ({panel})";

                            name = name.RemoveNotAllowCharacter();
                            familySymbols.Add(WireFamilySymbolGetType(name));
                        }
                    }
                }
            }

            // Nulls come from WireFamilySymbolGetType when no base type exists or the name's first
            // word is empty.
            familySymbols = familySymbols.Where(e => e is not null).ToList();
            return familySymbols;
        }

        /// <summary>
        /// Recomputes D for every type of the WireInConduit and DataInConduit tag families inside
        /// one transaction, so all changes are committed or none are.
        /// </summary>
        internal void UpdateAllFamily(Document document, int minimalD = 0, int maximumD = MaximumD)
        {
            using (var transaction = new Transaction(document))
            {
                var name = "Update " + WireInUtil.WireInConduit;
                transaction.Start(name);

                List<FamilySymbol> familySymbols = new List<FamilySymbol>();
                familySymbols.AddRange(Extensions.UtilFamily.GetFamilySymbols(document, BuiltInCategory.OST_ElectricalCircuitTags, WireInUtil.WireInConduit));
                familySymbols.AddRange(Extensions.UtilFamily.GetFamilySymbols(document, BuiltInCategory.OST_ElectricalCircuitTags, WireInUtil.DataInConduit));

                int count = familySymbols.Count();
                // The progress label includes the number of types found; each type runs the full D
                // search, which regenerates the document once per step.
                Extensions.UpdaterDisposable.Run(name + $" {count}", familySymbols, tagType => FamilySymbolWireConfigureDPlus(document, tagType, minimalD, maximumD));

                transaction.Commit();
            }
        }
        /// <summary>
        /// Looks up a type by name in the WireInConduit tag family and, if none exists, duplicates
        /// any type of that family under the new name. A new type gets its parameters and D set; an
        /// existing type only has its parameters refreshed, so its D stays as it was.
        /// </summary>
        private FamilySymbol WireFamilySymbolGetType(string name)
        {
            Document document = uiapp.ActiveUIDocument.Document;
            var category = "WireInConduit";
            FamilySymbol bimFamilySymbol = Extensions.UtilFamily.GetFamilySymbol(document, BuiltInCategory.OST_ElectricalCircuitTags, category, name);

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Create/Duplicate FamilySymbol");

                Extensions.UtilTransaction.Rename(transaction);

                if (bimFamilySymbol is null)
                {
                    bimFamilySymbol = Extensions.UtilFamily.GetFamilySymbol(document, BuiltInCategory.OST_ElectricalCircuitTags, category);
                    // A name that starts with the separator has an empty first word, e.g. " FN 2.5
                    // (P1)", and creates no type, so the method returns null for it.
                    if (WireGetCircuitByFamilyName(name) != "" && bimFamilySymbol is not null)
                    {
                        bimFamilySymbol = bimFamilySymbol.Duplicate(name) as FamilySymbol;
                        FamilySymbolWireConfigureParameterByName(bimFamilySymbol, name);
                        FamilySymbolWireConfigureDPlus(document, bimFamilySymbol);
                    }
                }
                else
                {
                    FamilySymbolWireConfigureParameterByName(bimFamilySymbol, name);
                }

                transaction.Commit();
            }
            return bimFamilySymbol;
        }
        /// <summary>
        /// Makes the given tag type the default for the circuit tag category only when the category
        /// has no default yet.
        /// </summary>
        private void SetDefaultFamilyTypeMultiCategory(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.FamilySymbol tagType)
        {
            ElementId ccatId = new ElementId(BuiltInCategory.OST_ElectricalCircuitTags);
            if (doc.GetDefaultFamilyTypeId(ccatId).Equals(ElementId.InvalidElementId))
                doc.SetDefaultFamilyTypeId(ccatId, tagType.Id);
        }
        /// <summary>
        /// Returns the text before the first separator; for a name starting with a space this is
        /// the empty string.
        /// </summary>
        private string WireGetCircuitByFamilyName(string name)
        {
            return name.Split(ConstWireSplit)[0];
        }
        /// <summary>
        /// Writes the parsed name onto whichever of the tag type's parameters exist.
        /// </summary>
        private void FamilySymbolWireConfigureParameterByName(FamilySymbol tagType, string name)
        {
            WireInConduitParameter parameter = new WireInConduitParameter(name);

            Parameter p;
            p = tagType.LookupParameter("Circuit"); if (p != null) p.Set(parameter.Circuit);
            p = tagType.LookupParameter("Size"); if (p != null) p.Set(parameter.Size);
            p = tagType.LookupParameter("F"); if (p != null) p.Set(parameter.F);
            p = tagType.LookupParameter("N"); if (p != null) p.Set(parameter.N);
            p = tagType.LookupParameter("T"); if (p != null) p.Set(parameter.T);
            // When the tag family has no P or C parameter, that count is folded into R, so R must
            // be set after both of these lines.
            p = tagType.LookupParameter("P"); if (p != null) p.Set(parameter.P); else parameter.R += parameter.P;
            p = tagType.LookupParameter("C"); if (p != null) p.Set(parameter.C); else parameter.R += parameter.C;
            p = tagType.LookupParameter("R"); if (p != null) p.Set(parameter.R);
            //Panel allow ()()
            p = tagType.LookupParameter("Panel"); if (p != null) p.Set(parameter.Panel);
        }
        /// <summary>
        /// Searches for the smallest D at or above minimalD that changes the tag type's model
        /// bounding-box width compared with D = minimalD - 1, trying up to minimalD + maximumD and
        /// stopping there if the width never changes. Setting the parameter and regenerating needs
        /// an open transaction. With the defaults, D starts at -1 and the values 0 through 32 are
        /// tried in turn.
        /// </summary>
        internal static void FamilySymbolWireConfigureDPlus(Document document, FamilySymbol tagType, int minimalD = 0, int maximumD = MaximumD)
        {
            int D = minimalD - 1;

            if (tagType.LookupParameter("D") is Parameter param)
            {
                param.Set(D);
                // Regeneration is needed before the bounding box reflects the new parameter value.
                document.Regenerate();

                var w = maximumD;
                var OutLine = tagType.get_BoundingBox(null);
                var distance = OutLine.Max - OutLine.Min;
                var X = distance.X;
                for (var i = 0; i <= w; i++)
                {
                    D++;
                    param.Set(D);
                    document.Regenerate();
                    OutLine = tagType.get_BoundingBox(null);
                    distance = OutLine.Max - OutLine.Min;
                    if (X != distance.X) break;
                }
            }
        }

        
        private static FilteredElementCollector GetElementsOfType(Document doc, Type type, BuiltInCategory bic)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.OfCategory(bic);
            filteredElementCollector.OfClass(type);
            return filteredElementCollector;
        }
        private static FilteredElementCollector GetFamilySymbols(Document doc, BuiltInCategory bic)
        {
            return GetElementsOfType(doc, typeof(FamilySymbol), bic);
        }
        private static FamilySymbol GetFirstFamilySymbol(Document doc, BuiltInCategory bic)
        {
            return GetFamilySymbols(doc, bic).FirstElement() as FamilySymbol;
        }
        /// <summary>
        /// Gives an element's rotation relative to the view. Point-located elements return their
        /// location rotation; line-located elements return the angle of their direction in the
        /// view's crop box coordinates, e.g. a line along the view's X axis gives 0 and one along
        /// its Y axis gives π/2. Returns false with angle 0 when there is no location or the curve
        /// is not a straight line.
        /// </summary>
        public static bool GetElementAngleByView(out double angle, Element e, View view)
        {
            var doc = e.Document;
            angle = 0;
            Location location = e.Location;
            bool success = false; // if no location
            if (location != null)
            {
                LocationPoint locationP = location as LocationPoint;
                if (locationP != null)
                {
                    angle = locationP.Rotation;
                    success = true;
                }
                else if (location is LocationCurve)
                {

                    //CropBoxDirection
                    Transform t = view.CropBox.Transform;
                    // Zeroing the origin leaves only the rotation, so transforming the direction
                    // vector with OfPoint does not shift it by the crop box position.
                    t.Origin = new XYZ(0, 0, 0);

                    LocationCurve locationC = location as LocationCurve;

                    Line lineDirection = locationC.Curve as Line;
                    if (lineDirection is null) return false;
                    XYZ e0 = lineDirection.Direction;
                    e0 = t.Inverse.OfPoint(e0);
                    angle = Math.Atan2(e0.Y, e0.X);

                    success = true;
                }
            }
            return success;
        }
        private static BoundingBoxXYZ GetXBoxFromElementId(Document doc, ElementId id)
        {
            return doc.GetElement(id).get_BoundingBox(doc.ActiveView);
        }
        /// <summary>
        /// Returns the bounding box of the element's type rather than of the element itself.
        /// </summary>
        private static BoundingBoxXYZ GetBoundingBoxFromTypeId(Document doc, View view, ElementId id)
        {
            Element element = doc.GetElement(id);
            ElementId idElementType = element.GetTypeId();
            Element elementType = doc.GetElement(idElementType);

            return elementType.get_BoundingBox(view);
        }
        /// <summary>
        /// Gives the length of the bounding box diagonal projected onto the view plane: both
        /// corners are moved into crop box coordinates and their Z removed, e.g. corners at (0,0)
        /// and (3,4) give 5. Returns 0 when the element has no box in that view.
        /// </summary>
        private static double GetBoundingBoxDistance(Document doc, View view, ElementId id)
        {
            Transform transform = view.CropBox.Transform;
            BoundingBoxXYZ boundingBox = doc.GetElement(id).get_BoundingBox(view);
            if (boundingBox is null) return 0;
            XYZ MinInView = transform.Inverse.OfPoint(boundingBox.Min);
            XYZ MaxInView = transform.Inverse.OfPoint(boundingBox.Max);
            MinInView -= MinInView.Z * XYZ.BasisZ;
            MaxInView -= MaxInView.Z * XYZ.BasisZ;
            return MinInView.DistanceTo(MaxInView);
        }
        /// <summary>
        /// Gives the angle between the view-plane bounding box diagonal and the view's X axis, in
        /// the range 0 to π, e.g. a diagonal of (1,1) gives π/4.
        /// </summary>
        private static double GetBoundingBoxAngle(Document doc, ElementId id)
        {
            Transform transform = doc.ActiveView.CropBox.Transform;
            BoundingBoxXYZ boundingBox = doc.GetElement(id).get_BoundingBox(doc.ActiveView);

            XYZ MinInView = transform.Inverse.OfPoint(boundingBox.Min);
            XYZ MaxInView = transform.Inverse.OfPoint(boundingBox.Max);

            MinInView -= MinInView.Z * XYZ.BasisZ;
            MaxInView -= MaxInView.Z * XYZ.BasisZ;

            XYZ value = (MaxInView - MaxInView.Z * XYZ.BasisZ) - MinInView;

            return value.Normalize().AngleTo(XYZ.BasisX);
        }

        /// <summary>
        /// Get ConduitRun from Element
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="element">Element should be a Conduit else will return an empty</param>
        /// <returns>Conduits else an empty</returns>
        private static IEnumerable<Conduit> GetConduitRun(Document doc, Element element)
        {
            Conduit conduit = element as Conduit;
            if (conduit is null) return Enumerable.Empty<Conduit>();
            return GetConduitRun(doc, conduit);
        }
        private static IEnumerable<Conduit> GetConduitRun(Document doc, Conduit conduit)
        {
            ElementId runId = conduit.RunId;
            Element e = doc.GetElement(runId);
            return GetConduitRun(doc, runId);
        }
        /// <summary>
        /// Collects every conduit sharing the run id, ignoring conduits whose run id value is -1,
        /// so an element with no run returns nothing rather than every other run-less conduit.
        /// </summary>
        private static IEnumerable<Conduit> GetConduitRun(Document doc, ElementId runId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Conduit)
                .OfClass(typeof(Conduit))
                .Cast<Conduit>()
                .Where(x => x.RunId == runId && x.RunId.GetValue() != -1);
        }

        /// <summary>
        /// Get CableTrayRun from Element
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="element">Element should be a CableTray else will return an empty</param>
        /// <returns>CableTrays else an empty</returns>
        private static IEnumerable<CableTray> GetCableTrayRun(Document doc, Element element)
        {
            CableTray cableTray = element as CableTray;
            return GetCableTrayRun(doc, cableTray);
        }
        private static IEnumerable<CableTray> GetCableTrayRun(Document doc, CableTray cable)
        {
            ElementId runId = cable.RunId;
            Element e = doc.GetElement(runId);
            return GetCableTrayRun(doc, runId);
        }
        /// <summary>
        /// Collects every cable tray sharing the run id, with the same exclusion of run id value -1
        /// as the conduit version.
        /// </summary>
        private static IEnumerable<CableTray> GetCableTrayRun(Document doc, ElementId runId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_CableTray)
                .OfClass(typeof(CableTray))
                .Cast<CableTray>()
                .Where(x => x.RunId == runId && x.RunId.GetValue() != -1);
        }


        /// <summary>
        /// Returns the first type whose family name and type name both match, or null.
        /// </summary>
        private static FamilySymbol GetFamilySymbolFamilyNameTypeName(Document doc, BuiltInCategory bic, string fname, string tname)
        {
            var TagTypes = from x in new FilteredElementCollector(doc).OfCategory(bic).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>() where x.FamilyName == fname where x.Name == tname select x;
            if (TagTypes.Count() > 0) return TagTypes.First();
            return null;
        }
        /// <summary>
        /// Returns the first type of the named family in the category, or null.
        /// </summary>
        private static FamilySymbol GetFamilySymbolFamilyName(Document doc, string familyName, BuiltInCategory bic = BuiltInCategory.OST_ElectricalCircuitTags)
        {

            var TagTypes = from x in new FilteredElementCollector(doc).OfCategory(bic).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>() where x.FamilyName == familyName select x;
            if (TagTypes.Count() > 0) return TagTypes.First();
            return null;
        }
        private static IEnumerable<FamilySymbol> GetAllFamilySymbolFamilyName(Document doc, string familyName, BuiltInCategory bic = BuiltInCategory.OST_ElectricalCircuitTags)
        {
            return from x in new FilteredElementCollector(doc).OfCategory(bic).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>() where x.FamilyName == familyName select x;
        }


        /// <summary>
        /// Holds the values decoded from a composed type name: circuit words, size, panel and a
        /// count of each tag letter.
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
                var cSplit = ConstWireSplit;

                Circuit = "";
                Size = "";
                F = 0;
                N = 0;
                T = 0;
                R = 0;
                P = 0;
                Panel = "";

                string inner;
                // The last parenthesized part is taken out as the panel; the rest is split into
                // words.
                string[] words = name.ParenthesesLast(out inner).Split(cSplit);

                //Circuit
                int corte = words.Length - 3;
                for (int t = 0; t < corte; t++)
                {
                    Circuit += words[t];
                    Circuit += " ";
                }
                Circuit = Circuit.Trim();

                //FNTRP
                String FNT = words[corte];
                //Size
                Size = words[corte + 1];
                // Every "--" in the size becomes a space, since the size is read as a single word
                // split on spaces.
                Size = Size.Replace("--", " ");

                //Panel
                Panel = inner;
                Panel = Panel.ParenthesesRemove();

                //Conduit
                F = FNT.Split('F').Length - 1;
                N = FNT.Split('N').Length - 1;
                T = FNT.Split('T').Length - 1;
                R = FNT.Split('R').Length - 1;
                P = FNT.Split('P').Length - 1;
                C = FNT.Split('C').Length - 1;

                //Conduit D
                D = F + N + T + R + P + C;

                return false;
            }
        }
    }
}

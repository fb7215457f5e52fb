/*
 * Provides a Revit command that works only on project documents: it creates shared parameters in
 * one transaction, then opens a modal dialog that lists the document's wire types. Alongside it
 * are helpers that build, strip and export wire material types. Material creation depends on a
 * template material named "null". AddWireMaterialTest creates or strips that template, and
 * AddWireMaterialNow copies it into a new material with a fixed table of wire and ground sizes
 * plus a matching wire type. PurgeAllWireMaterialTypes chains these steps in one transaction
 * group, and the nested Class* types hold a JSON-serializable snapshot of a material.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Holds only the UIApplication. Every method reads ActiveUIDocument.Document again when
    /// called, so each call works on whichever project is active at that moment. Calls that change
    /// the electrical settings need that document to stay active until they finish.
    /// </summary>
    internal class WireInType
    {
        private Autodesk.Revit.UI.UIApplication uiapp;
        public WireInType(Autodesk.Revit.UI.UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }
        /// <summary>
        /// Entry point of the command. It does nothing in a family document, because wire types and
        /// electrical settings come from a project's ElectricalSetting. It also does nothing when
        /// Api.CheckIsNotFull is true.
        /// </summary>
        public void Execute()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            if (doc.IsFamilyDocument) { return; }
            if (Api.CheckIsNotFull) { return; }

            ExecuteWiringSetting();
        }
        /// <summary>
        /// Order matters here: the shared parameters are created and committed first, so they
        /// already exist in the document before the dialog opens. ShowDialog blocks until the user
        /// closes the window.
        /// </summary>
        private void ExecuteWiringSetting()
        {
            CreateSharedParameters();

            var wireModelView = GetWireTypeViewModel();
            var wireView = new WireConfigurationView();
            wireView.SetWireViewModel(wireModelView);
            wireView.ShowDialog();
        }
        /// <summary>
        /// Builds one WireTypeModel per entry in the document's WireTypes set, in the set's
        /// enumeration order. A project with no wire types gives an empty view model, not null.
        /// </summary>
        private WireTypeViewModel GetWireTypeViewModel()
        {
            var wireModelView = new WireTypeViewModel();
            var doc = uiapp.ActiveUIDocument.Document;
            foreach (var wireType in doc.Settings.ElectricalSetting.WireTypes)
            {
                var wireModel = new WireTypeModel((WireType)wireType);
                wireModelView.Add(wireModel);
            }
            return wireModelView;
        }
        /// <summary>
        /// All five parameter creations share one transaction. If any Create call throws, the using
        /// block disposes the started transaction without committing it, and Revit rolls back the
        /// parameters already created in it.
        /// </summary>
        private void CreateSharedParameters()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Shared WireType");
                var parameters = new ISharedParameter[]{
                    new SharedTagMaterialName(),
                    new SharedGroundElectricalEquipament(),
                    new SharedGroundElectricalFixtures(),
                    new SharedGroundLightingDevices(),
                    new SharedGroundLightingFixtures(),
                };
                foreach (ISharedParameter parameter in parameters)
                    parameter.Create(doc);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Returns the first fill pattern element whose pattern is a solid fill, or null when the
        /// document has none. Callers that read .Id on the result must handle that null.
        /// </summary>
        public FillPatternElement GetFillPatternSolid(Document doc)
        {
            var fpCollector = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement));
            return fpCollector.Cast<FillPatternElement>().Where(e => e.GetFillPattern().IsSolidFill).FirstOrDefault();
        }
        /// <summary>
        /// Creates a parameter filter element named "Example view filter" that covers conduit,
        /// conduit fitting, cable tray and cable tray fitting categories. Filter element names must
        /// be unique in a document, so a second call on the same document fails inside Create and
        /// the transaction is not committed.
        /// </summary>
        public void CreateViewFilter(Document doc, View view)
        {
            List<ElementId> categories = new List<ElementId>
            {
                new ElementId(BuiltInCategory.OST_Conduit),
                new ElementId(BuiltInCategory.OST_ConduitFitting),
                new ElementId(BuiltInCategory.OST_CableTray),
                new ElementId(BuiltInCategory.OST_CableTrayFitting),
            };

            List<FilterRule> filterRules = new List<FilterRule>();

            using (Transaction tx = new Transaction(doc, "Add view filter"))
            {
                tx.Start();

                ParameterFilterElement filterElement = ParameterFilterElement
                    .Create(doc, "Example view filter", categories);

                ElementId parameterId = new ElementId(BuiltInParameter.DOOR_NUMBER);
                List<ElementFilter> fillterList = new List<ElementFilter>();
                foreach (FilterRule rule in filterRules)
                {
                    ElementParameterFilter filterRule = new ElementParameterFilter(rule);
                    fillterList.Add(filterRule);
                }
                LogicalAndFilter elementFilter = new LogicalAndFilter(fillterList);

                tx.Commit();
            }
        }
        /// <summary>
        /// Gives every element the active view collects a black projection line colour, replacing
        /// any element-level overrides those elements already had in that view.
        /// </summary>
        public void DoElementOverrideView()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var view = doc.ActiveView;
            var fec = new FilteredElementCollector(doc, view.Id);

            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();
            overrideSettings.SetProjectionLineColor(new Color(0, 0, 0));
            // If the document has no solid fill pattern, GetFillPatternSolid returns null and
            // reading .Id throws here, before the transaction starts, so no override is applied.
            ElementId surfaceSolid = GetFillPatternSolid(doc).Id;

            using (var transaction = new Transaction(doc, "Set Element Override"))
            {
                transaction.Start();
                // All overrides go into a single transaction, so the whole view change is one undo
                // step.
                foreach (var element in fec)
                {
                    view.SetElementOverrides(element.Id, overrideSettings);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Runs ChangeElementMaterial once per selected element id. Each element gets its own
        /// transaction, so each change is a separate undo step.
        /// </summary>
        public void DoChangeElementMaterial()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var uidoc = uiapp.ActiveUIDocument;
            var ids = uidoc.Selection.GetElementIds();
            foreach (var id in ids)
            {
                ChangeElementMaterial(doc, id);
            }
        }
        /// <summary>
        /// Changes the material of the element's category, not of the element itself. Every element
        /// in that category is affected, and selecting two elements of the same category reassigns
        /// that category twice.
        /// </summary>
        private void ChangeElementMaterial(Document doc, ElementId id)
        {
            var element = doc.GetElement(id);
            // Elements without a category have no category material to change, so they are
            // skipped.
            if (element.Category == null) return;

            // A category with no material yields InvalidElementId. No real material has that id,
            // so the filter below then excludes nothing.
            var materialId = element.Category.Material?.Id ?? ElementId.InvalidElementId;

            var elements = new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(Material))
                .ToElements();
            // Candidates are every material in the document except the category's current one, so
            // the random pick always differs from the current material whenever another material
            // exists.
            List<Material> materials = new List<Material>(elements.Where(m => m.Id != materialId).Cast<Material>());

            var random = new Random();
            // Next(n) returns a value in 0 to n-1. For example, with 12 candidates the index falls
            // between 0 and 11. With no candidates Next(0) returns 0, and indexing the empty list
            // throws ArgumentOutOfRangeException before the transaction starts.
            var index = random.Next(materials.Count);

            using (Transaction tx = new Transaction(doc))
            {
                tx.Start("Change Element Material");
                element.Category.Material = materials[index];
                tx.Commit();
            }
        }
        /// <summary>
        /// Makes sure the template material named "null" exists. AddWireMaterialTest creates it
        /// when it is missing and strips it back to its "null" entries when it is present.
        /// </summary>
        public void DoWireInType()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            AddWireMaterialTest("null");
        }
        /// <summary>
        /// Searches WireMaterialType elements through a collector and returns the first whose name
        /// matches exactly (ordinal, case-sensitive), or null when none matches.
        /// </summary>
        public WireMaterialType GetWireMaterialType(Document doc, string name)
        {
            var elements = new FilteredElementCollector(doc).OfClass(typeof(WireMaterialType));
            var matchingTypes = elements.Cast<WireMaterialType>()
                .Where(w => w.Name.Equals(name));
            return matchingTypes.FirstOrDefault();
        }
        public void DoUnitsChange()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var units = doc.GetUnits();

            var transaction = new Transaction(doc);
            transaction.Start("Change Unit");
            doc.SetUnits(units);
            transaction.Commit();
        }

        /// <summary>
        /// Same exact name match as GetWireMaterialType, but it walks the WireMaterialTypes set of
        /// the electrical settings. AddWireMaterialNow and AddWireMaterialTest use this one to test
        /// whether a material exists.
        /// </summary>
        public WireMaterialType GetWireMaterialTypeSettings(Document doc, string name)
        {
            var electricalSettings = doc.Settings.ElectricalSetting;
            var wireMaterialTypes = electricalSettings.WireMaterialTypes;
            foreach (WireMaterialType wireMaterialType in wireMaterialTypes)
            {
                if (wireMaterialType.Name.Equals(name))
                {
                    return wireMaterialType;
                }
            }
            return null;
        }
        /// <summary>
        /// Writes one JSON line per wire material type to the log. Any transactions made inside
        /// GetClassWireMaterial are merged into a single undo item when Assimilate is called.
        /// </summary>
        public void DoAllWireMaterialJson()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var transaction = new TransactionGroup(doc);
            transaction.Start("DoAllWireMaterialJson");
            var classList = GetClassWireMaterial(doc);
            foreach (var c in classList)
                Log.WriteLine(c.GetJson());
            transaction.Assimilate();
        }
        /// <summary>
        /// Snapshots every wire material type into a ClassWireMaterial between the
        /// UnitsElectricalBegin and UnitsElectricalRestore calls. The loop's own constructors catch
        /// their collection errors, but an exception from reading a material's Name would skip the
        /// restore call.
        /// </summary>
        List<ClassWireMaterial> GetClassWireMaterial(Document doc)
        {
            List<ClassWireMaterial> classWireMaterials = new List<ClassWireMaterial>();
            var electricalSettings = doc.Settings.ElectricalSetting;
            UtilElectricalUnits.UnitsElectricalBegin(doc);
            var wireMaterialTypes = electricalSettings.WireMaterialTypes;
            foreach (WireMaterialType wireMaterialType in wireMaterialTypes)
            {
                var classWireMaterial = new ClassWireMaterial(wireMaterialType);
                classWireMaterials.Add(classWireMaterial);
            }
            UtilElectricalUnits.UnitsElectricalRestore(doc);
            return classWireMaterials;
        }
        /// <summary>
        /// Strips a temperature rating type down to the wire sizes and insulation types whose name
        /// equals ignore, and removes all of its correction factors. Every removal error is
        /// swallowed.
        /// </summary>
        public void PurgeWireTemperatureRatingType(TemperatureRatingType temperatureRating, string ignore = "")
        {
            // Each of the ten passes reads the current sets again. If a removal or the enumeration
            // throws partway through, the outer try ends that loop early, and a later pass picks
            // up whatever is left.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    var wireSizes = temperatureRating.WireSizes;
                    foreach (WireSize wireSize in wireSizes)
                    {
                        // Wire sizes are matched on their Size label. With the default ignore of
                        // "", only a size with an empty label would be kept.
                        if (!wireSize.Size.Equals(ignore))
                        {
                            try
                            {
                                temperatureRating.RemoveWireSize(wireSize);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // Correction factors have no name check, so they are all removed. This inner
                    // loop repeats the removal up to ten times within each of the ten outer
                    // passes.
                    for (int j = 0; j < 10; j++)
                    {
                        var correctionFactors = temperatureRating.CorrectionFactors;
                        foreach (CorrectionFactor correctionFactor in correctionFactors)
                        {
                            try
                            {
                                temperatureRating.RemoveCorrectionFactor(correctionFactor);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Unlike the wire size and correction factor loops, this enumeration is not inside
                // a try. An exception from enumerating InsulationTypes or reading Name leaves the
                // method.
                var insulationTypes_2 = temperatureRating.InsulationTypes;

                foreach (InsulationType insulationType in insulationTypes_2)
                {
                    if (!insulationType.Name.Equals(ignore))
                        try
                        {
                            temperatureRating.RemoveInsulationType(insulationType);
                        }
                        catch (Exception)
                        {
                        }
                }
            }
        }
        /// <summary>
        /// Removes every temperature rating whose name differs from ignore. A rating named ignore,
        /// or one whose removal throws, is kept and stripped by PurgeWireTemperatureRatingType
        /// instead. Afterwards it removes all ground conductor sizes and shows any failure in the
        /// log window.
        /// </summary>
        public void PurgeWireMaterialType(WireMaterialType wireMaterialType, string ignore = "null")
        {
            var temperatureRatings = wireMaterialType.TemperatureRatings;
            foreach (TemperatureRatingType temperatureRating in temperatureRatings)
            {
                try
                {
                    // The continue is reached only after a successful removal, so a rating that
                    // cannot be removed still falls through to be emptied.
                    if (!temperatureRating.Name.Equals(ignore))
                    {
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRating);
                        continue;
                    }
                }
                catch (Exception)
                {
                }
                PurgeWireTemperatureRatingType(temperatureRating, ignore);
            }
            // Ground conductor sizes are removed regardless of their label, even one named ignore.
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                try
                {
                    wireMaterialType.RemoveGroundConductorSize(groundConductorSize);
                }
                catch (Exception arg)
                {
                    Log.Show(arg.ToString());
                }
            }
        }
        /// <summary>
        /// Copies a JSON dump of every wire material type to the clipboard and shows it. It then
        /// tries to duplicate each material under its name plus " 2", so "Cu" becomes "Cu 2". A
        /// duplicate that fails, for example because that name already exists, is skipped silently.
        /// </summary>
        public void DoWireConduitType()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var electricalSettings = doc.Settings.ElectricalSetting;
            var wireConduitTypes = electricalSettings.WireConduitTypes;
            string text = "";
            foreach (WireConduitType wireConduitType in wireConduitTypes)
            {
                text += wireConduitType.Name;
                text += "\n";
            }

            text = "";
            var wireMaterialTypes = electricalSettings.WireMaterialTypes;
            foreach (WireMaterialType wireMaterialType in wireMaterialTypes)
            {
                text += new ClassWireMaterial(wireMaterialType).GetJson();
                text += "\n";
            }
            Log.Clipboard(text);
            Log.Show(text);

            text = "";
            var transaction = new Transaction(doc);
            transaction.Start("Addddd");
            foreach (WireMaterialType wireMaterial in wireMaterialTypes)
            {
                try
                {
                    wireMaterial.Duplicate(wireMaterial.Name + " 2");
                }
                catch (Exception)
                {
                }
            }
            transaction.Commit();
            Log.Show(text);
        }

        /// <summary>
        /// Finds a conduit instance in the active view through UtilFamily and shows its name with
        /// its type and family name. It then reports whether that element is an MEPCurve or a
        /// ModelCurve.
        /// </summary>
        public void SubcategoryModelCurve()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var view = doc.ActiveView;
            var equipment = UtilFamily.GetInstance(doc, view, BuiltInCategory.OST_Conduit);

            if (equipment != null)
            {
                Log.Show($"{equipment.Name} {UtilFamily.GetTypeFamilyName(equipment)}");
            }

            // The is checks are false for null, so when no conduit is found nothing at all is
            // shown.
            if (equipment is MEPCurve)
            {
                Log.Show($"MEPCurve");
            }

            if (equipment is ModelCurve)
            {
                Log.Show($"ModelCurve");
            }
        }
        /// <summary>
        /// Creates a complete wire material named nameMaterial by copying the "null" template. The
        /// copy gets a rating, an insulation type, ten wire sizes, ten ground sizes and a wire
        /// type, all in one transaction. Nothing happens if nameMaterial already exists or the
        /// template is missing.
        /// </summary>
        public void AddWireMaterialNow(string nameMaterial)
        {
            var nameDefult = "null";
            var doc = uiapp.ActiveUIDocument.Document;
            var electricalSettings = doc.Settings.ElectricalSetting;

            // An existing material with this name stops the method, so calling it twice with the
            // same name adds only one material.
            if (GetWireMaterialTypeSettings(doc, nameMaterial) != null)
            {
                return;
            }

            var nameMateriaData = nameMaterial;
            var nameData = nameMaterial;

            var wireMaterialDefault = GetWireMaterialTypeSettings(doc, nameDefult);
            if (wireMaterialDefault != null)
            {
                var transaction = new Transaction(doc);
                transaction.Start("AddWireMaterial");

                // The new material starts as a copy of the template, so its first temperature
                // rating is the template's stripped "null" rating.
                var newWireMaterialType = electricalSettings.AddWireMaterialType(nameMaterial, wireMaterialDefault);

                // Takes the first temperature rating only. If the copy has no ratings this stays
                // null, and the Add and Remove calls below receive null.
                TemperatureRatingType wireMaterialTypeDefaultRemove = null;
                foreach (TemperatureRatingType wireMaterialTypeDefault in newWireMaterialType.TemperatureRatings)
                {
                    wireMaterialTypeDefaultRemove = wireMaterialTypeDefault;
                    break;
                }

                // Adds a rating named after the material, based on the copied rating, and then
                // removes the copied one. The material is left with the new rating as its only one
                // taken from the template.
                var temperatureRatingTypeData = newWireMaterialType.AddTemperatureRatingType(nameMateriaData, wireMaterialTypeDefaultRemove);
                newWireMaterialType.RemoveTemperatureRatingType(wireMaterialTypeDefaultRemove);

                foreach (InsulationType insulationType in temperatureRatingTypeData.InsulationTypes)
                {
                    break;
                }
                var insulationType_1 = temperatureRatingTypeData.AddInsulationType(nameData);
                // Removes the insulation type carried over from the template under the name
                // "null", leaving the newly added insulation named after the material.
                foreach (InsulationType insulationType in temperatureRatingTypeData.InsulationTypes)
                {
                    if (insulationType.Name.Equals(nameDefult))
                    {
                        temperatureRatingTypeData.RemoveInsulationType(insulationType);
                    }
                }

                // Each diameter treats the size label as a cross-sectional area in square
                // millimetres and uses d = sqrt(4A/π). For example, 2.5 gives sqrt(10/π) ≈ 1.784
                // mm, which MmToFoot then converts to Revit's internal feet.
                var wireSize_1 = temperatureRatingTypeData.AddWireSize("90.0", 300, UtilDouble.MmToFoot(Math.Sqrt(4 * 90 / Math.PI)));
                var wireSize_2 = temperatureRatingTypeData.AddWireSize("50.0", 83, UtilDouble.MmToFoot(Math.Sqrt(4 * 50 / Math.PI)));
                var wireSize_3 = temperatureRatingTypeData.AddWireSize("35.0", 70, UtilDouble.MmToFoot(Math.Sqrt(4 * 35 / Math.PI)));
                var wireSize_4 = temperatureRatingTypeData.AddWireSize("25.0", 63, UtilDouble.MmToFoot(Math.Sqrt(4 * 25 / Math.PI)));
                var wireSize_5 = temperatureRatingTypeData.AddWireSize("16.0", 50, UtilDouble.MmToFoot(Math.Sqrt(4 * 16 / Math.PI)));
                var wireSize_6 = temperatureRatingTypeData.AddWireSize("10.0", 40, UtilDouble.MmToFoot(Math.Sqrt(4 * 10 / Math.PI)));
                var wireSize_7 = temperatureRatingTypeData.AddWireSize("6.0", 32, UtilDouble.MmToFoot(Math.Sqrt(4 * 6 / Math.PI)));
                var wireSize_8 = temperatureRatingTypeData.AddWireSize("4.0", 25, UtilDouble.MmToFoot(Math.Sqrt(4 * 4 / Math.PI)));
                var wireSize_9 = temperatureRatingTypeData.AddWireSize("2.5", 20, UtilDouble.MmToFoot(Math.Sqrt(4 * 2.5 / Math.PI)));
                var wireSize_10 = temperatureRatingTypeData.AddWireSize("1.5", 15, UtilDouble.MmToFoot(Math.Sqrt(4 * 1.5 / Math.PI)));


                // Drops the placeholder wire size labelled "null" that came from the template, so
                // only the ten sizes added above remain.
                foreach (WireSize wireSize in temperatureRatingTypeData.WireSizes)
                {
                    if (wireSize.Size.Equals(nameDefult))
                        temperatureRatingTypeData.RemoveWireSize(wireSize);
                }

                // Ground conductor sizes use the same labels and ampacities as the wire size
                // table, paired the same way, for example 15 with "1.5" and 300 with "90.0".
                var groundConductorSize_1 = newWireMaterialType.AddGroundConductorSize(15, "1.5");
                var groundConductorSize_2 = newWireMaterialType.AddGroundConductorSize(20, "2.5");
                var groundConductorSize_3 = newWireMaterialType.AddGroundConductorSize(25, "4.0");
                var groundConductorSize_4 = newWireMaterialType.AddGroundConductorSize(32, "6.0");
                var groundConductorSize_5 = newWireMaterialType.AddGroundConductorSize(40, "10.0");
                var groundConductorSize_6 = newWireMaterialType.AddGroundConductorSize(50, "16.0");
                var groundConductorSize_7 = newWireMaterialType.AddGroundConductorSize(63, "25.0");
                var groundConductorSize_8 = newWireMaterialType.AddGroundConductorSize(70, "35.0");
                var groundConductorSize_9 = newWireMaterialType.AddGroundConductorSize(83, "50.0");
                var groundConductorSize_10 = newWireMaterialType.AddGroundConductorSize(300, "90.0");

                // The loop runs over all conduit types and keeps the last one enumerated. It stays
                // null if the project defines none.
                WireConduitType wireConduitTypeDefault = null;
                foreach (WireConduitType wireConduitTypeDefaultV in electricalSettings.WireConduitTypes)
                {
                    wireConduitTypeDefault = wireConduitTypeDefaultV;
                }

                // Picks the size with the highest ampacity as the wire type's default. With the
                // table above that is "90.0" at 300. The strict less-than keeps the first size
                // found when two sizes tie.
                WireSize wireSizeDefault = null;
                long ampacityData = 0;
                foreach (WireSize wireSize in temperatureRatingTypeData.WireSizes)
                {
                    if (ampacityData < wireSize.Ampacity)
                    {
                        wireSizeDefault = wireSize;
                        ampacityData = wireSize.Ampacity;
                    }
                }

                // The wire type takes the material's name and uses the new material, rating and
                // insulation together with the size chosen above. It is created before the single
                // commit, so it is undone together with everything else.
                var wireTypeData = electricalSettings.AddWireType
                    (
                        nameMaterial,
                        newWireMaterialType,
                        temperatureRatingTypeData,
                        insulationType_1,
                        wireSizeDefault,
                        1.0,
                        true,
                        NeutralMode.UniqueNeutral,
                        wireConduitTypeDefault
                    );
                transaction.Commit();
            }
        }
        /// <summary>
        /// Maintains the template material. If a material with this name exists, it is stripped to
        /// its entries named name and the method returns. Otherwise a new one is built from an
        /// existing material, trimmed to a single rating, insulation and size named name, and given
        /// a wire type of the same name.
        /// </summary>
        public void AddWireMaterialTest(string name = "null")
        {
            var nameMaterial_ = name;

            var doc = uiapp.ActiveUIDocument.Document;
            var electricalSettings = doc.Settings.ElectricalSetting;

            // The existing-material branch changes only the contents of the material and does not
            // add a wire type.
            if (GetWireMaterialTypeSettings(doc, name) != null)
            {
                var wireMaterialTypes = GetWireMaterialTypeSettings(doc, name).TemperatureRatings;
                foreach (TemperatureRatingType temperatureRating in wireMaterialTypes)
                {
                }

                var transaction0 = new Transaction(doc);
                transaction0.Start("Addddd");
                PurgeWireMaterialType(GetWireMaterialTypeSettings(doc, name), nameMaterial_);
                transaction0.Commit();
                return;
            }

            var transaction = new Transaction(doc);
            transaction.Start("Addddd");
            var wireMaterialTypeSet = electricalSettings.WireMaterialTypes;
            WireMaterialType wireMaterialTypeDefault = null;
            TemperatureRatingType temperatureRatingTypeDefault = null;
            // The first pass leaves the last material enumerated and the last rating of each
            // material it visits as fallbacks. The later pass replaces both with the first
            // material that is not in use and that material's first rating.
            foreach (var wireMaterialTypes in wireMaterialTypeSet)
            {
                foreach (TemperatureRatingType temperatureRating in (wireMaterialTypeDefault = (WireMaterialType)wireMaterialTypes).TemperatureRatings)
                {
                    temperatureRatingTypeDefault = temperatureRating;
                }
            }
            try
            {
                foreach (WireMaterialType wireMaterialTypes in wireMaterialTypeSet)
                {
                    if (!wireMaterialTypes.IsInUse)
                    {
                        wireMaterialTypeDefault = wireMaterialTypes;
                        foreach (TemperatureRatingType temperatureRating in wireMaterialTypes.TemperatureRatings)
                        {
                            temperatureRatingTypeDefault = temperatureRating;
                            break;
                        }
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Keeps the last conduit type enumerated, or null when there is none.
            WireConduitType wireConduitTypeDefault = null;
            foreach (WireConduitType wireConduitTypeDefaultV in electricalSettings.WireConduitTypes)
            {
                wireConduitTypeDefault = wireConduitTypeDefaultV;
            }
            // The new material is committed on its own before its contents are edited. The same
            // Transaction object is then restarted for the next batch of changes.
            WireMaterialType newWireMaterialType = electricalSettings.AddWireMaterialType(name, wireMaterialTypeDefault);
            transaction.Commit();
            transaction.Start();
            try
            {
                newWireMaterialType.AddGroundConductorSize(1, "null");
            }
            catch (Exception)
            {
            }
            // Adds a rating, an insulation type and a size, all named name, with the size at zero
            // ampacity and zero diameter. These are the entries the following purge keeps.
            var temperatureRatingTypeData = newWireMaterialType.AddTemperatureRatingType(nameMaterial_, temperatureRatingTypeDefault);
            var insulationType_1 = temperatureRatingTypeData.AddInsulationType(nameMaterial_);
            var wireSize_1 = temperatureRatingTypeData.AddWireSize(nameMaterial_, 0, 0);
            // Purging with ignore equal to name removes every copied rating, insulation type and
            // size that does not carry this name, and it also removes all ground conductor sizes.
            PurgeWireMaterialType(newWireMaterialType, nameMaterial_);
            try
            {
                // Failures creating the wire type, for example when a wire type with this name
                // already exists, are swallowed. The material changes above are still committed.
                var wireTypeData = electricalSettings.AddWireType
                    (
                        name,
                        newWireMaterialType,
                        temperatureRatingTypeData,
                        insulationType_1,
                        wireSize_1,
                        1.0,
                        true,
                        NeutralMode.UniqueNeutral,
                        wireConduitTypeDefault
                    );
            }
            catch (Exception)
            {
            }
            transaction.Commit();
            transaction.Start();
            transaction.Commit();
        }
        /// <summary>
        /// Clears the wire type parameter of every electrical system returned by
        /// GetElectricalSystemAll in one transaction. Systems whose update throws keep their
        /// current wire type.
        /// </summary>
        public void DoChangeElectricalSystemWireMaterialToNull()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var electricalSystems = UtilElectricalSystem.GetElectricalSystemAll(doc);
            // With no systems the method returns before opening a transaction, so nothing is
            // recorded for undo.
            if (electricalSystems.Count == 0) return;

            var transaction = new Transaction(doc);
            transaction.Start("Change");
            foreach (var electricalSystem in electricalSystems)
            {
                try
                {
                    electricalSystem.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TYPE_PARAM, ElementId.InvalidElementId);
                }
                catch (Exception)
                {
                }
            }
            transaction.Commit();
        }
        /// <summary>
        /// Deletes every wire element in the document in one transaction.
        /// </summary>
        public void PurgeWire()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            // The collector is turned into a list before deleting, so the loop does not enumerate
            // the collector while its elements are being removed.
            var elements = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Wire)
                .OfClass(typeof(Wire))
                .Cast<Wire>().ToList();
            if (elements.Count == 0) return;

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Wire Purge");
                foreach (var element in elements)
                    doc.Delete(element.Id);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Gives every system from GetElectricalSystem the last wire type in the settings, all in
        /// one transaction. It returns early when the project has no wire types or no such systems.
        /// </summary>
        public void DoChangeElectricalSystemWireMaterial()
        {

            var doc = uiapp.ActiveUIDocument.Document;
            var electricalSettings = doc.Settings.ElectricalSetting;
            WireType wireDefault = null;
            foreach (var wireObject in electricalSettings.WireTypes)
            {
                wireDefault = (WireType)wireObject;
            }
            if (wireDefault == null)
            {
                return;
            }

            var electricalSystems = UtilElectricalSystem.GetElectricalSystem(doc);
            if (electricalSystems.Count == 0) return;

            var transaction = new Transaction(doc);
            transaction.Start("Change");
            foreach (var electricalSystem in electricalSystems)
            {
                electricalSystem.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TYPE_PARAM, wireDefault.Id);
                // A system whose WireType is still null after the parameter is set is reported by
                // its circuit number together with the intended wire type name.
                if (electricalSystem.WireType == null)
                {
                    Log.Show($"{electricalSystem.CircuitNumber} {wireDefault.Name}");
                }
            }
            transaction.Commit();
        }
        /// <summary>
        /// Resets wiring in one transaction group. It deletes all wires, creates or strips the
        /// "null" template, removes wire types and every other material, and then adds two
        /// materials built from the template. Assimilate merges all of these into one undo item.
        /// </summary>
        public void PurgeAllWireMaterialTypes()
        {
            var name = "null";
            var doc = uiapp.ActiveUIDocument.Document;

            Console.WriteLine($"PurgeWire");
            var tg = new TransactionGroup(doc, $"PurgeWire");
            tg.Start();
            // Wires are deleted first, because wire types still used by wires may not be removable
            // in the loop below.
            PurgeWire();
            AddWireMaterialTest(name);
            var electricalSettings = doc.Settings.ElectricalSetting;

            var transaction = new Transaction(doc);

            transaction.Start("Purge");
            // The loop makes five passes over the current WireTypes set. A pass cut short or a
            // type that could not be removed gets another try on the next pass, and each failure
            // is ignored.
            for (int i = 0; i < 5; i++)
            {
                foreach (WireType wireType in electricalSettings.WireTypes)
                {
                    try
                    {
                        electricalSettings.RemoveWireType(wireType);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Materials other than the template are removed. The continue skips the purge only
            // after a successful removal, so the template and any material that cannot be removed
            // are emptied instead.
            foreach (WireMaterialType wireMaterialType in electricalSettings.WireMaterialTypes)
            {
                if (!wireMaterialType.Name.Equals(name))
                {
                    try
                    {
                        electricalSettings.RemoveWireMaterialType(wireMaterialType);
                        continue;
                    }
                    catch (Exception)
                    {
                    }
                }
                PurgeWireMaterialType(wireMaterialType, name);
            }
            transaction.Commit();
            // These run after the purge commits, each in its own transaction inside the group.
            // Both copy the "null" template that AddWireMaterialTest just prepared.
            AddWireMaterialNow("Cu PVC 60° 750V");
            AddWireMaterialNow("Cu EPR 90° 1kV");
            tg.Assimilate();
        }
        /// <summary>
        /// Deletes every temperature rating type, insulation type and wire type element whose name
        /// is not "null", each in its own try. Deletion errors are ignored, and all of it happens
        /// in one transaction.
        /// </summary>
        public void PurgeByDeleteElementType()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var nameMaterial = "null";
            var transaction = new Transaction(doc);
            transaction.Start("Purge");
            var deleteTypes = new FilteredElementCollector(doc).OfClass(typeof(WireMaterialType));
            var temperatureRatingTypes = new FilteredElementCollector(doc).OfClass(typeof(TemperatureRatingType)).ToList();
            // Each list is materialized before its deletions, so deleting an element does not
            // disturb the collection being walked.
            foreach (var deleteType in temperatureRatingTypes)
            {
                if (deleteType is ElementType)
                {
                    try
                    {
                        if (!deleteType.Name.Equals(nameMaterial))
                            doc.Delete(deleteType.Id);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            var insulationTypes = new FilteredElementCollector(doc).OfClass(typeof(InsulationType)).ToList();
            foreach (var deleteType in insulationTypes)
            {
                if (deleteType is ElementType)
                {
                    try
                    {
                        if (!deleteType.Name.Equals(nameMaterial))
                            doc.Delete(deleteType.Id);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            var wireTypes = new FilteredElementCollector(doc).OfClass(typeof(WireType)).ToList();
            foreach (var deleteType in wireTypes)
            {
                if (deleteType is ElementType)
                {
                    try
                    {
                        if (!deleteType.Name.Equals(nameMaterial))
                            doc.Delete(deleteType.Id);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            transaction.Commit();
        }
        /// <summary>
        /// Duplicates the first wire material type the collector finds under the given name. If the
        /// document has none the method returns, and a failed duplicate is ignored.
        /// </summary>
        public void NewWireMaterialType(string name)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var firstType = new FilteredElementCollector(doc).OfClass(typeof(WireMaterialType)).Cast<WireMaterialType>().FirstOrDefault();
            if (firstType == null) return;
            try
            {
                var newType = firstType.Duplicate(name) as WireMaterialType;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds a text report with one line per material, temperature rating and insulation type,
        /// each giving the name and its IsInUse flag. The report is copied to the clipboard and
        /// shown.
        /// </summary>
        public void GetWireMaterialTypes()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            string text = "";
            var materialTypes = doc.Settings.ElectricalSetting.WireMaterialTypes;
            foreach (WireMaterialType materialTypeTemp in materialTypes)
            {
                var transaction = new Transaction(doc);
                transaction.Start("Name");
                transaction.Commit();

                var materialType = materialTypeTemp;
                text += materialType.Name;
                text += " ";
                text += materialType.IsInUse.ToString();
                text += "\n";

                foreach (TemperatureRatingType temperatureType in materialType.TemperatureRatings)
                {
                    var wireSizeSet = temperatureType.WireSizes;
                    text += temperatureType.Name;
                    text += " ";
                    text += temperatureType.IsInUse.ToString();
                    text += "\n";

                    foreach (InsulationType tt in temperatureType.InsulationTypes)
                    {
                        text += tt.Name;
                        text += " ";
                        text += tt.IsInUse.ToString();
                        text += "\n";
                    }

                    foreach (var wireSizeTemp in wireSizeSet)
                    {
                        var wireSize = wireSizeTemp as WireSize;
                    }
                }
            }

            Log.Clipboard(text);
            Log.Show(text);
        }
        public void GetWireMaterialTypes2()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var temperatureRatings = new FilteredElementCollector(doc).OfClass(typeof(TemperatureRatingType)).ToElements()
                .Cast<TemperatureRatingType>()
                .Where(rtelement => rtelement.Name == "60");

            WireSizeSet wireSizeSet = null;
            ElementId temperatureRatingId = null;
            foreach (var temperatureRating in temperatureRatings)
            {
                try
                {
                    temperatureRatingId = temperatureRating.Id;
                    wireSizeSet = temperatureRating.WireSizes;
                }
                catch (Exception)
                {
                }
            }

            foreach (WireMaterialType wireMaterialType in doc.Settings.ElectricalSetting.WireMaterialTypes)
            {
                foreach (TemperatureRatingType temperatureRating in wireMaterialType.TemperatureRatings)
                {
                    if (temperatureRatingId == temperatureRating.Id)
                    {
                        wireSizeSet = temperatureRating.WireSizes;
                    }
                }
            }
            if (wireSizeSet == null) return;
            var size = wireSizeSet.Size;
        }
        /// <summary>
        /// JSON-serializable snapshot of a wire material: its name, its temperature ratings with
        /// their sizes, correction factors and insulation, and its ground conductor sizes.
        /// </summary>
        [Serializable]
        public class ClassWireMaterial
        {
            public string Name { get; set; }
            public ClassWireTemperatureRating[] TemperatureRating { get; set; }
            public ClassWireGroundSize[] GroundSize { get; set; }

            /// <summary>
            /// The parameterless constructor starts with an empty name and empty arrays. Newtonsoft
            /// uses it when deserializing, and then overwrites the properties found in the JSON.
            /// </summary>
            public ClassWireMaterial()
            {
                Name = "";
                TemperatureRating = new ClassWireTemperatureRating[0];
                GroundSize = new ClassWireGroundSize[0];
            }
            /// <summary>
            /// Deserializes the text into a second instance and copies its three properties into
            /// this one.
            /// </summary>
            public ClassWireMaterial(string jsonData)
            {
                var value = SetJson(jsonData);
                Name = value.Name;
                TemperatureRating = value.TemperatureRating;
                GroundSize = value.GroundSize;
            }
            /// <summary>
            /// If reading the ground sizes or ratings throws, the error is swallowed. Depending on
            /// where it stops, the array stays empty, or it is sized from Size but only partly
            /// filled, leaving null slots after the last entry copied.
            /// </summary>
            public ClassWireMaterial(WireMaterialType wireMaterialType)
            {
                Name = wireMaterialType.Name;
                TemperatureRating = new ClassWireTemperatureRating[0];
                GroundSize = new ClassWireGroundSize[0];

                try
                {
                    // The array length comes from the set's Size, and the foreach fills it in
                    // enumeration order through the running index i.
                    GroundSize = new ClassWireGroundSize[wireMaterialType.GroundConductorSizes.Size];
                    var i = 0;
                    {
                        foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
                            GroundSize[i++] = new ClassWireGroundSize(groundConductorSize);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    TemperatureRating = new ClassWireTemperatureRating[wireMaterialType.TemperatureRatings.Size];
                    var i = 0;
                    {
                        foreach (TemperatureRatingType temperature in wireMaterialType.TemperatureRatings)
                            TemperatureRating[i++] = new ClassWireTemperatureRating(temperature);
                    }
                }
                catch (Exception)
                {
                }
            }
            /// <summary>
            /// Serializes this snapshot with its nested ratings and ground sizes using Newtonsoft's
            /// default settings.
            /// </summary>
            public string GetJson()
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            /// <summary>
            /// Returns a new instance and leaves this one unchanged. The string constructor copies
            /// the result into itself.
            /// </summary>
            public ClassWireMaterial SetJson(string jsonData)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ClassWireMaterial>(jsonData);
            }
        }
        /// <summary>
        /// Snapshot of one ground conductor size: its size label and its ampacity.
        /// </summary>
        [Serializable]
        public class ClassWireGroundSize
        {
            public ClassWireGroundSize()
            {
            }
            public ClassWireGroundSize(GroundConductorSize value)
            {
                Size = value.ConductorSize;
                // If reading Ampacity throws, the value stays at its default of 0.
                try
                {
                    Ampacity = value.Ampacity;
                }
                catch (Exception)
                {
                }
            }
            public string Size { get; set; }
            public long Ampacity { get; set; }
        }
        /// <summary>
        /// Snapshot of one temperature rating with its wire sizes, correction factors and
        /// insulation types.
        /// </summary>
        [Serializable]
        public class ClassWireTemperatureRating
        {
            public ClassWireTemperatureRating()
            {
            }
            /// <summary>
            /// There is no empty default for the arrays. A collection whose read fails at its Size
            /// stays null, and one that fails while enumerating keeps null slots after the last
            /// entry copied.
            /// </summary>
            public ClassWireTemperatureRating(TemperatureRatingType temperature)
            {
                Name = temperature.Name;
                try
                {
                    WireSize = new ClassWireSize[temperature.WireSizes.Size];
                    var i = 0;
                    {
                        foreach (WireSize wireSize in temperature.WireSizes)
                            WireSize[i++] = new ClassWireSize(wireSize);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    CorrectionFactor = new ClassWireCorrectionFactor[temperature.CorrectionFactors.Size];
                    var i = 0;
                    {
                        foreach (CorrectionFactor correctionFactor in temperature.CorrectionFactors)
                            CorrectionFactor[i++] = new ClassWireCorrectionFactor(correctionFactor);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    Insulation = new ClassWireInsulation[temperature.InsulationTypes.Size];
                    var i = 0;
                    {
                        foreach (InsulationType insulation in temperature.InsulationTypes)
                            Insulation[i++] = new ClassWireInsulation(insulation);
                    }
                }
                catch (Exception)
                {
                }
            }
            public string Name { get; set; }
            public ClassWireSize[] WireSize { get; set; }
            public ClassWireCorrectionFactor[] CorrectionFactor { get; set; }
            public ClassWireInsulation[] Insulation { get; set; }
        }
        /// <summary>
        /// Snapshot of one wire size: label, ampacity, and diameter as Revit reports it in internal
        /// units.
        /// </summary>
        [Serializable]
        public class ClassWireSize
        {
            public ClassWireSize()
            {
            }
            public ClassWireSize(WireSize value)
            {
                Size = value.Size;
                try
                {
                    // If reading Ampacity throws, the value stays at 0. The diameter read below is
                    // not protected in the same way.
                    Ampacity = value.Ampacity;
                }
                catch (Exception)
                {
                }
                Diameter = value.Diameter;
            }
            public string Size { get; set; }
            public long Ampacity { get; set; }
            public double Diameter { get; set; }
        }
        /// <summary>
        /// Snapshot of one correction factor and the temperature it applies at. The temperature is
        /// stored as a double even though the two-value constructor takes a long.
        /// </summary>
        [Serializable]
        public class ClassWireCorrectionFactor
        {
            public ClassWireCorrectionFactor()
            {
            }
            public ClassWireCorrectionFactor(double factor, long temperature)
            {
                Factor = factor;
                Temperature = temperature;
            }
            /// <summary>
            /// Each value is read in its own try, so a failure leaves only that property at 0.
            /// </summary>
            public ClassWireCorrectionFactor(CorrectionFactor value)
            {
                try
                {
                    Factor = value.Factor;
                }
                catch (Exception)
                {
                }
                try
                {
                    Temperature = value.GetTemperature();
                }
                catch (Exception)
                {
                }
            }
            public double Factor { get; set; }
            public double Temperature { get; set; }
        }
        /// <summary>
        /// Snapshot of an insulation type, which records only its name.
        /// </summary>
        [Serializable]
        public class ClassWireInsulation
        {
            public ClassWireInsulation()
            {
            }
            public ClassWireInsulation(InsulationType value)
            {
                Name = value.Name;
            }
            public string Name { get; set; }
        }
    }
}

/*
 * Provides extension helpers over the Revit electrical setting that copy its wiring catalog into
 * plain lists and edit it. The catalog covers wire types, conductor materials, temperature
 * ratings, wire sizes, insulation types and ground conductor sizes. Each rename creates a copy
 * under a unique name, points the wire types that used the old entry at the copy, and only then
 * removes the old entry. A placeholder material can be built whose remaining ratings, sizes and
 * insulations are all named "null". ClassWireTypes points every wire type at that placeholder and
 * later puts back each wire type's saved material, temperature, insulation and maximum size
 * values. The editing calls change the document, so they must run where it can be modified, such
 * as inside a transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// https://help.autodesk.com/view/RVT/2023/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Building_Coordination_Electrical_Systems_Wiring_working_with_wiring_html
/// </summary>

namespace zalrator.WireInConduit.Extensions.Electricals
{
    /// <summary>
    /// Extension methods over ElectricalSetting, WireMaterialType and TemperatureRatingType, plus
    /// the nested ClassWireTypes that holds wire type values between its Initialize and Dispose
    /// calls.
    /// </summary>
    internal static class UtilElectricalWireMaterial
    {

        /// <summary>
        /// Get Wires types from ElectricalSetting
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireType> GetWireTypes(this ElectricalSetting electricalSetting)
        {
            // Copies the setting's wire type set into a new list, in the set's enumeration order.
            // Callers can then index it, use LINQ on it, or change the catalog while walking the
            // copy. AddWireMaterialType and ClassWireTypes match saved values to wire types by
            // their index in this order.
            List<WireType> wireTypes = new List<WireType>();
            foreach (var wireType in electricalSetting.WireTypes)
            {
                wireTypes.Add(wireType);
            }
            return wireTypes;
        }

        /// <summary>
        /// Get WireMaterial types from ElectricalSetting
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireMaterialType> GetWireMaterialTypes(this ElectricalSetting electricalSetting)
        {
            // Returns a snapshot list of the material types. AddWireMaterialType walks this copy
            // while it adds and removes material types in the same setting.
            List<WireMaterialType> wireMaterials = new List<WireMaterialType>();
            foreach (var wireMaterialType in electricalSetting.WireMaterialTypes)
            {
                wireMaterials.Add(wireMaterialType);
            }
            return wireMaterials;
        }

        /// <summary>
        /// Get Wire Conduit types from ElectricalSetting
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireConduitType> WireConduitTypes(this ElectricalSetting electricalSetting)
        {
            List<WireConduitType> cableTrayTypes = new List<WireConduitType>();
            foreach (var cableTrayType in electricalSetting.WireConduitTypes)
            {
                cableTrayTypes.Add(cableTrayType);
            }
            // Sorts the copied conduit types by Name with the default string comparer, so callers
            // get them alphabetically rather than in the setting's own order.
            cableTrayTypes = cableTrayTypes.OrderBy(w => w.Name).ToList();
            return cableTrayTypes;
        }

        /// <summary>
        /// Get GroundConductorSizes from WireMaterialType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static List<GroundConductorSize> GetGroundConductorSizes(this WireMaterialType wireMaterialType)
        {
            List<GroundConductorSize> groundConductorSizeList = new List<GroundConductorSize>();
            // Snapshot of the material's ground conductor sizes, in the set's enumeration order.
            foreach (var groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                groundConductorSizeList.Add(groundConductorSize);
            }
            return groundConductorSizeList;
        }

        /// <summary>
        /// Get TemperatureRatingType from WireMaterialType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static List<TemperatureRatingType> GetTemperatureRatings(this WireMaterialType wireMaterialType)
        {
            List<TemperatureRatingType> temperatureRatingTypeList = new List<TemperatureRatingType>();
            // Snapshot of the material's temperature ratings. The rename and placeholder routines
            // search it by name and use its first entry as a template.
            foreach (var temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                temperatureRatingTypeList.Add(temperatureRatingType);
            }
            return temperatureRatingTypeList;
        }

        /// <summary>
        /// Get larger WireSize from TemperatureRatingType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static WireSize GetMaxWireSize(this TemperatureRatingType temperatureRatingType)
        {
            // Picks the size with the largest Diameter, not the largest size text or ampacity. For
            // diameters 1.5, 4.0 and 2.5 it returns the 4.0 entry. On a tie the earlier entry in
            // the set wins, because OrderByDescending is stable. A rating with no sizes makes
            // First throw InvalidOperationException.
            return GetWireSizes(temperatureRatingType).OrderByDescending(w => w.Diameter).First();
        }

        /// <summary>
        /// Get WireSizes list from TemperatureRatingType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static List<WireSize> GetWireSizes(this TemperatureRatingType temperatureRatingType)
        {
            List<WireSize> wireSizeList = new List<WireSize>();
            // Snapshot of the rating's wire sizes. RenameWireSize reads it several times, so each
            // lookup sees the sizes as they are at that moment.
            foreach (var wireSize in temperatureRatingType.WireSizes)
            {
                wireSizeList.Add(wireSize);
            }
            return wireSizeList;
        }

        /// <summary>
        /// Get InsulationTypes list from TemperatureRatingType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static List<InsulationType> GetInsulationTypes(this TemperatureRatingType temperatureRatingType)
        {
            List<InsulationType> insulationTypeList = new List<InsulationType>();
            // Snapshot of the rating's insulation types.
            foreach (var insulationType in temperatureRatingType.InsulationTypes)
            {
                insulationTypeList.Add(insulationType);
            }
            return insulationTypeList;
        }

        /// <summary>
        /// Rename WireMaterialType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static WireMaterialType Rename(this WireMaterialType wireMaterialType, string name)
        {
            // string.Equals here is ordinal and case-sensitive. Renaming "Copper" to "copper"
            // therefore goes on to build a new type instead of returning early.
            if (wireMaterialType.Name.Equals(name)) return wireMaterialType;
            ElectricalSetting electricalSetting = wireMaterialType.Document.Settings.ElectricalSetting;

            int count = 2;
            var input = name;
            // Appends " 2", " 3" and so on until no material has that name. If "Copper" and
            // "Copper 2" both exist, the result is "Copper 3". The old type never matches, because
            // its name differs from the requested one.
            while (GetWireMaterialTypes(electricalSetting).Where(w => w.Name.Equals(name)).Any())
            {
                name = input + " " + count++;
            }

            // Creates the new material under the unique name, based on the old material.
            WireMaterialType wireMaterialTypeNew = electricalSetting.AddWireMaterialType(name, wireMaterialType);

            // Moves only the wire types whose conductor material is the old type's Id to the new
            // type.
            foreach (var wireType in GetWireTypes(electricalSetting))
            {
                ElementId wireMaterial = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId();
                if (wireMaterialType.Id.Equals(wireMaterial))
                {
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, wireMaterialTypeNew.Id);
                }
            }

            // Removal comes after the wire types are repointed, so none of them is left referring
            // to the removed material.
            electricalSetting.RemoveWireMaterialType(wireMaterialType);
            wireMaterialType = null;
            return wireMaterialTypeNew;
        }

        /// <summary>
        /// Rename TemperatureRatingType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TemperatureRatingType Rename(this TemperatureRatingType temperatureRatingType, string name)
        {
            // Same early return as the material rename: only an exact, case-sensitive name match
            // skips the work.
            if (temperatureRatingType.Name.Equals(name)) return temperatureRatingType;
            ElectricalSetting electricalSetting = temperatureRatingType.Document.Settings.ElectricalSetting;
            WireMaterialType wireMaterialType = temperatureRatingType.MaterialType;

            int count = 2;
            var input = name;
            // Checks uniqueness only among the ratings of this one material. A rating with the
            // same name under another material does not add a suffix.
            while (GetTemperatureRatings(wireMaterialType).Where(t => t.Name.Equals(name)).Any())
            {
                name = input + " " + count++;
            }

            // Creates the new rating under the same material, based on the old rating.
            TemperatureRatingType temperatureRatingTypeNew = wireMaterialType.AddTemperatureRatingType(name, temperatureRatingType);

            foreach (var wireType in GetWireTypes(electricalSetting))
            {
                ElementId wireMaterial = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId();
                ElementId wireTemperature = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE).AsElementId();
                // Repoints a wire type only when it uses both this material and this rating.
                if (wireMaterialType.Id.Equals(wireMaterial) && temperatureRatingType.Id.Equals(wireTemperature))
                {
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE, temperatureRatingTypeNew.Id);
                }
            }

            // Removes the old rating from its material only after every matching wire type has
            // moved to the new one.
            wireMaterialType.RemoveTemperatureRatingType(temperatureRatingType);
            temperatureRatingType = null;
            return temperatureRatingTypeNew;
        }

        /// <summary>
        /// Rename InsulationType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <param name="insulationType"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static InsulationType RenameInsulation(this TemperatureRatingType temperatureRatingType, InsulationType insulationType, string name)
        {
            // Exact, case-sensitive name match returns the original insulation untouched.
            if (insulationType.Name.Equals(name)) return insulationType;
            ElectricalSetting electricalSetting = insulationType.Document.Settings.ElectricalSetting;
            WireMaterialType wireMaterialType = temperatureRatingType.MaterialType;

            int count = 2;
            var input = name;
            // The suffix search covers only the insulations of this rating.
            while (GetInsulationTypes(temperatureRatingType).Where(t => t.Name.Equals(name)).Any())
            {
                name = input + " " + count++;
            }

            // AddInsulationType takes only a name, so the new entry is created from the name alone
            // rather than based on the old insulation.
            InsulationType insulationTypeNew = temperatureRatingType.AddInsulationType(name);

            foreach (var wireType in GetWireTypes(electricalSetting))
            {
                ElementId wireMaterial = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId();
                ElementId wireTemperature = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE).AsElementId();
                ElementId wireInsulation = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION).AsElementId();
                // Moves only the wire types that use this material, this rating and this
                // insulation together.
                if (wireMaterialType.Id.Equals(wireMaterial) && temperatureRatingType.Id.Equals(wireTemperature) && insulationType.Id.Equals(wireInsulation))
                {
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_INSULATION, insulationTypeNew.Id);
                }
            }

            // Removes the old insulation from the rating after the matching wire types point at
            // the new one.
            temperatureRatingType.RemoveInsulationType(insulationType);
            insulationType = null;
            return insulationTypeNew;
        }

        /// <summary>
        /// Rename WireSize
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <param name="wireSize"></param>
        /// <param name="size"></param>
        /// <param name="ampacity"></param>
        /// <param name="diameter"></param>
        /// <returns></returns>
        public static WireSize RenameWireSize(this TemperatureRatingType temperatureRatingType, WireSize wireSize, string size, long ampacity, double diameter)
        {
            // Only the size text is compared. A call that changes just the ampacity or diameter
            // but keeps the same text returns the original unchanged.
            if (wireSize.Size.Equals(size)) return wireSize;

            ElectricalSetting electricalSetting = temperatureRatingType.Document.Settings.ElectricalSetting;
            WireMaterialType wireMaterialType = temperatureRatingType.MaterialType;
            WireSize maxWireSize = GetWireSizes(temperatureRatingType).First();

            // Finds the first entry that already has the target size text and the first entry that
            // has the requested ampacity. Either may be null.
            var exist = GetWireSizes(temperatureRatingType).FirstOrDefault(e => e.Size.Equals(size));
            var existAmpacity = GetWireSizes(temperatureRatingType).FirstOrDefault(e => e.Ampacity.Equals(ampacity));

            // Clears both collisions before adding the new size. Renaming "10" to "8" at ampacity
            // 40, where "8" exists at 50 and "6" at 40, removes both "8" and "6".
            if (exist != null) temperatureRatingType.RemoveWireSize(exist);
            if (existAmpacity != null && !existAmpacity.Size.Equals(size)) temperatureRatingType.RemoveWireSize(existAmpacity);

            try
            {
                // Makes sure a "null" size with zero ampacity and diameter exists before the
                // original is removed. Any exception here is swallowed, and the placeholder stays
                // in the rating afterwards.
                AddWireSizeNull(temperatureRatingType);
            }
            catch { }

            // When the entry with the same ampacity was the original size itself, the previous
            // step already removed it, so it is not removed a second time.
            if (existAmpacity == null || !existAmpacity.Size.Equals(wireSize.Size)) temperatureRatingType.RemoveWireSize(wireSize);

            // The returned size is created fresh from the given text, ampacity and diameter.
            WireSize wireSizeNew = temperatureRatingType.AddWireSize(size, ampacity, diameter);

            foreach (var wireType in GetWireTypes(electricalSetting))
            {
                ElementId wireMaterial = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId();
                ElementId wireTemperature = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE).AsElementId();
                ElementId wireInsulation = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION).AsElementId();
                if (wireMaterialType.Id.Equals(wireMaterial))
                {
                    if (temperatureRatingType.Id.Equals(wireTemperature))
                    {
                    }
                }
            }

            return wireSizeNew;
        }



        /// <summary>
        /// Get WireMaterialType by name
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static WireMaterialType GetWireMaterialType(this ElectricalSetting electricalSetting, string name)
        {
            // Exact, case-sensitive lookup. Returns null when no material has the name, or the
            // first one when several do.
            return GetWireMaterialTypes(electricalSetting).FirstOrDefault(w => w.Name.Equals(name));
        }

        /// <summary>
        /// Add WireMaterialType null!
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static WireMaterialType AddWireMaterialType(this ElectricalSetting electricalSetting, string name = "null")
        {
            // Makes the requested name unique first. With the default, an existing "null" material
            // leads to "null 2".
            int count = 2;
            var input = name;
            while (GetWireMaterialTypes(electricalSetting).Where(w => w.Name.Equals(name)).Any())
            {
                name = input + " " + count++;
            }

            WireMaterialType wireMaterialTypeNull = null;

            // Parallel lists: entry i holds the saved values of wireTypes[i].
            List<ElementId> materialList = new List<ElementId>();
            List<ElementId> temperatureList = new List<ElementId>();
            List<ElementId> insulationList = new List<ElementId>();
            List<string> sizemaxList = new List<string>();

            // This same list instance is reused for the restore further down, so the indices line
            // up with the saved values.
            var wireTypes = GetWireTypes(electricalSetting);
            foreach (var wireType in wireTypes)
            {
                materialList.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId());
                temperatureList.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE).AsElementId());
                insulationList.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION).AsElementId());
                sizemaxList.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MAXSIZE).AsString());
            }

            // Tries each existing material in turn as the template for the placeholder, walking a
            // snapshot so materials can be added and removed inside the loop. With no materials
            // the method returns null.
            foreach (var wireMaterialType in GetWireMaterialTypes(electricalSetting))
            {
                {
                    // The two-argument call binds to the Revit API instance method, not to this
                    // extension, because instance methods take precedence over extension methods.
                    wireMaterialTypeNull = electricalSetting.AddWireMaterialType(name, wireMaterialType);

                    // The copy's first rating becomes the template for the "null" rating. If the
                    // copy has no ratings, First throws.
                    TemperatureRatingType nullTemperatureRatingType = GetTemperatureRatings(wireMaterialTypeNull).First();
                    string nameNull = "null";

                    // Adds a "null" rating based on that first rating, unless the copy already has
                    // one.
                    if (!GetTemperatureRatings(wireMaterialTypeNull).Where(e => e.Name.Equals(nameNull)).Any())
                        wireMaterialTypeNull.AddTemperatureRatingType(nameNull, nullTemperatureRatingType);

                    // Gives the "null" rating a "null" size with zero ampacity and diameter and a
                    // "null" insulation, each only if it is missing.
                    foreach (var temperatureRatingTypeSet in GetTemperatureRatings(wireMaterialTypeNull))
                    {
                        if (temperatureRatingTypeSet.Name.Equals(nameNull))
                        {
                            if (!GetWireSizes(temperatureRatingTypeSet).Where(e => e.Size.Equals(nameNull)).Any())
                                temperatureRatingTypeSet.AddWireSize(nameNull, 0, 0);
                            if (!GetInsulationTypes(temperatureRatingTypeSet).Where(e => e.Name.Equals(nameNull)).Any())
                                temperatureRatingTypeSet.AddInsulationType(nameNull);
                        }
                    }

                    // These lookups find the placeholder entries just ensured above, so First is
                    // expected to succeed here.
                    TemperatureRatingType temperatureRatingType = GetTemperatureRatings(wireMaterialTypeNull).Where(e => e.Name.Equals(nameNull)).First();
                    InsulationType insulation = GetInsulationTypes(temperatureRatingType).Where(e => e.Name.Equals(nameNull)).First();
                    WireSize wireSize = GetWireSizes(temperatureRatingType).Where(e => e.Size.Equals(nameNull)).First();

                    // Before the purge removes the copied entries, every wire type is pointed at
                    // the entries the purge keeps, with maximum size "null".
                    foreach (var wireType in wireTypes)
                    {
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, wireMaterialTypeNull.Id);
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE, temperatureRatingType.Id);
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_INSULATION, insulation.Id);

                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MAXSIZE, nameNull);
                    }

                    GetInsulationTypes(nullTemperatureRatingType);
                    // Saves the insulation names of the copy's first rating before the purge can
                    // remove them.
                    List<string> insulationTypeBackup = GetInsulationTypes(nullTemperatureRatingType).Select(i => i.Name).ToList();
                    // Purge leaves only the rating named "null", only its "null" size and
                    // insulation, and only ground sizes named "null".
                    Purge(wireMaterialTypeNull);

                    // Looks in every material for a rating with the saved first rating's Id. If
                    // such a rating still exists and has no insulation left, the saved names are
                    // added back, and each one is logged.
                    foreach (var wireMaterialTypes in GetWireMaterialTypes(electricalSetting))
                    {
                        foreach (var temperatureRatingTypes in GetTemperatureRatings(wireMaterialTypes))
                        {
                            if (temperatureRatingTypes.Id.Equals(nullTemperatureRatingType.Id))
                            {
                                if (!GetInsulationTypes(temperatureRatingTypes).Any())
                                {
                                    foreach (var item in insulationTypeBackup)
                                    {
                                        temperatureRatingTypes.AddInsulationType(item);
                                        Log.WriteLine($"{temperatureRatingTypes.Id} >>> {item}");
                                    }
                                }
                            }
                        }
                    }


                    // Clears the material of every wire type before any wire type gets its saved
                    // values back.
                    foreach (var wireType in wireTypes)
                    {
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, ElementId.InvalidElementId);
                    }
                    // Restores the four saved values by index. This depends on wireTypes and the
                    // saved lists sharing one order.
                    for (int i = 0; i < wireTypes.Count; i++)
                    {
                        var wireType = wireTypes[i];
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, materialList[i]);
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE, temperatureList[i]);
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_INSULATION, insulationList[i]);
                        UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MAXSIZE, sizemaxList[i]);
                    }

                    // Purges the copy again after the restore.
                    Purge(wireMaterialTypeNull);

                    // Keeps the copy and stops when only "null"-named entries remain in it.
                    // Otherwise the copy is removed and the next template is tried. If no template
                    // passes, the method returns null.
                    if (wireMaterialTypeNull.IsValidNull())
                    {
                        Log.DebugWriteLine($"{wireMaterialTypeNull.Name}");
                        break;
                    }
                    else
                    {
                        electricalSetting.RemoveWireMaterialType(wireMaterialTypeNull);
                        wireMaterialTypeNull = null;
                    }
                }
            }

            return wireMaterialTypeNull;
        }


        /// <summary>
        /// Add nullTemperatureRatingType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static TemperatureRatingType AddTemperatureRatingTypeNull(this WireMaterialType wireMaterialType)
        {
            // Reuses an existing "null" rating, or else adds one based on the material's first
            // rating. A material with no ratings makes First throw.
            string nameNull = "null";
            TemperatureRatingType temperatureRatingType = GetTemperatureRatings(wireMaterialType).Where(e => e.Name.Equals(nameNull)).FirstOrDefault();
            if (temperatureRatingType == null)
                temperatureRatingType = wireMaterialType.AddTemperatureRatingType(nameNull, GetTemperatureRatings(wireMaterialType).First());
            return temperatureRatingType;
        }
        /// <summary>
        /// Add WireSizeNull
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static WireSize AddWireSizeNull(this TemperatureRatingType temperatureRatingType)
        {
            // Reuses the "null" size if present, or else adds one with zero ampacity and zero
            // diameter.
            string nameNull = "null";
            WireSize wireSize = GetWireSizes(temperatureRatingType).Where(e => e.Size.Equals(nameNull)).FirstOrDefault();
            if (wireSize == null)
                wireSize = temperatureRatingType.AddWireSize(nameNull, 0, 0);
            return wireSize;
        }
        /// <summary>
        /// Add InsulationTypeNull
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static InsulationType AddInsulationTypeNull(this TemperatureRatingType temperatureRatingType)
        {
            // Reuses or adds the insulation named "null" on this rating.
            string nameNull = "null";
            InsulationType insulationType = GetInsulationTypes(temperatureRatingType).Where(e => e.Name.Equals(nameNull)).FirstOrDefault();
            if (insulationType == null)
                insulationType = temperatureRatingType.AddInsulationType(nameNull);
            return insulationType;
        }

        /// <summary>
        /// Purge Invalid instances
        /// </summary>
        /// <param name="wireMaterialType"></param>
        public static void Purge(this WireMaterialType wireMaterialType)
        {
            // All three markers are "null": the rating, the sizes and insulations, and the ground
            // sizes kept by the purge must carry that name.
            string ignoreSize = "null";
            string insulation = "null";
            string ground = "null";

            // Removes ratings not named "null" and strips the "null" rating down to its "null"
            // size and insulation. An exception on one rating is swallowed, so that rating stays
            // and the loop goes on.
            foreach (var temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                try
                {
                    if (temperatureRatingType.Name.Equals(insulation))
                        Purge(temperatureRatingType, ignoreSize, ground);
                    else
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRatingType);
                }
                catch (Exception) { }
            }

            // Removes every ground conductor size whose text is not "null", swallowing errors per
            // entry.
            foreach (var item in wireMaterialType.GroundConductorSizes)
            {
                try
                {
                    if (!item.ConductorSize.Equals(ignoreSize))
                        wireMaterialType.RemoveGroundConductorSize(item);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Call order is the constructor (which runs Initialize), then work, then Dispose. The
        /// saved lists carry each wire type's original values between those two calls.
        /// </summary>
        public class ClassWireTypes
        {
            /// <summary>
            /// Placeholder material made by Initialize and removed by Dispose. It stays null when
            /// no placeholder could be built.
            /// </summary>
            private WireMaterialType wireMaterialTypeNull;
            /// <summary>
            /// Saved values, parallel to the wire type order at the time Initialize ran.
            /// </summary>
            private List<ElementId> material;
            private List<ElementId> temperature;
            private List<ElementId> insulation;
            private List<string> sizemax;

            public Document document { get; }

            public ClassWireTypes(Document document)
            {
                this.document = document;
                Initialize();
            }

            /// <summary>
            /// Rebuilds the saved lists, so calling it again replaces the earlier snapshot with the
            /// current values.
            /// </summary>
            public void Initialize()
            {
                material = new List<ElementId>();
                temperature = new List<ElementId>();
                insulation = new List<ElementId>();
                sizemax = new List<string>();

                var electricalSetting = this.document.Settings.ElectricalSetting;

                string nameNull = "null";

                // The one-argument call reaches the placeholder builder above, which also puts the
                // wire types' values back itself. A null result returns early, leaving empty lists
                // and no placeholder.
                WireMaterialType wireMaterialType = electricalSetting.AddWireMaterialType(nameNull);
                if (wireMaterialType == null)
                    return;
                // These First calls throw if the placeholder lacks a "null" rating, insulation or
                // size.
                TemperatureRatingType temperatureRatingType = wireMaterialType.GetTemperatureRatings().Where(e => e.Name.Equals(nameNull)).First();
                InsulationType insulationType = temperatureRatingType.GetInsulationTypes().Where(e => e.Name.Equals(nameNull)).First();
                WireSize wireSize = temperatureRatingType.GetWireSizes().Where(e => e.Size.Equals(nameNull)).First();

                this.wireMaterialTypeNull = wireMaterialType;

                // Takes the snapshot after the placeholder is built, so it records the values the
                // builder restored.
                var wireTypes = electricalSetting.GetWireTypes();
                foreach (var wireType in wireTypes)
                {
                    material.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL).AsElementId());
                    temperature.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE).AsElementId());
                    insulation.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION).AsElementId());
                    sizemax.Add(wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MAXSIZE).AsString());
                }

                // Points every wire type at the placeholder material, rating and insulation, with
                // maximum size "null".
                foreach (var wireType in wireTypes)
                {
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, wireMaterialType.Id);
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE, temperatureRatingType.Id);
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_INSULATION, insulationType.Id);

                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MAXSIZE, nameNull);
                }
            }

            /// <summary>
            /// Restores the saved values by index, reading the current wire type list on every
            /// pass. This assumes the wire types keep the same order and count as at Initialize.
            /// After an early return from Initialize the lists are empty, so nothing is restored or
            /// removed.
            /// </summary>
            public void Dispose()
            {
                var electricalSetting = this.document.Settings.ElectricalSetting;
                for (int i = 0; i < material.Count; i++)
                {
                    var wireType = electricalSetting.GetWireTypes()[i];
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MATERIAL, material[i]);
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE, temperature[i]);
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_INSULATION, insulation[i]);
                    UtilParameter.SetParameter(wireType, BuiltInParameter.RBS_CONDUCTOR_MAXSIZE, sizemax[i]);
                }

                // The placeholder is removed only after every wire type points back at its saved
                // material.
                if (wireMaterialTypeNull != null)
                    electricalSetting.RemoveWireMaterialType(wireMaterialTypeNull);
            }
        }

        /// <summary>
        /// Purge only one temperatureRatingType Invalid instances
        /// </summary>
        /// <param name="temperatureRating"></param>
        /// <param name="ignoreSize"></param>
        /// <param name="ignoreInsulation"></param>
        private static void Purge(this TemperatureRatingType temperatureRating, string ignoreSize = "", string ignoreInsulation = "")
        {
            // Runs up to 10 passes. Each pass removes the sizes not matching ignoreSize, all
            // correction factors, and the insulations not matching ignoreInsulation. A failed
            // removal is swallowed. An error while walking the sizes or correction factors ends
            // that part of the pass, and the next pass starts over.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    foreach (var size in temperatureRating.WireSizes)
                    {
                        if (!size.Size.Equals(ignoreSize))
                        {
                            try
                            {
                                temperatureRating.RemoveWireSize(size);
                            }
                            catch (Exception) { }
                        }
                    }
                }
                catch (Exception) { }

                try
                {
                    // No correction factor is kept; up to 10 rounds try to remove them all.
                    for (int j = 0; j < 10; j++)
                    {
                        foreach (var correction in temperatureRating.CorrectionFactors)
                        {
                            try
                            {
                                temperatureRating.RemoveCorrectionFactor(correction);
                            }
                            catch (Exception) { }
                        }
                    }
                }
                catch (Exception) { }

                // Keeps only insulations whose name equals ignoreInsulation. The purge of a
                // material passes "null" here.
                foreach (var insulation in temperatureRating.InsulationTypes)
                {
                    if (!insulation.Name.Equals(ignoreInsulation))
                    {
                        try
                        {
                            temperatureRating.RemoveInsulationType(insulation);
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Does the opposite of Purge on a rating. Over up to 10 passes it removes only the sizes
        /// and insulations whose text equals the given strings, and it leaves correction factors
        /// untouched.
        /// </summary>
        private static void PurgeOnly(this TemperatureRatingType temperatureRating, string Size = "", string Insulation = "")
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    foreach (var size in temperatureRating.WireSizes)
                    {
                        if (size.Size.Equals(Size))
                        {
                            try
                            {
                                temperatureRating.RemoveWireSize(size);
                            }
                            catch (Exception) { }
                        }
                    }
                }
                catch (Exception) { }

                foreach (var insulation in temperatureRating.InsulationTypes)
                {
                    if (insulation.Name.Equals(Insulation))
                    {
                        try
                        {
                            temperatureRating.RemoveInsulationType(insulation);
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Does the opposite of Purge on a material. It removes the rating named "null" outright,
        /// strips the "null" size and insulation from every other rating, and drops ground sizes
        /// named "null".
        /// </summary>
        public static void PurgeNull(this WireMaterialType wireMaterialType)
        {
            string ignoreSize = "null";
            string insulation = "null";
            string ground = "null";

            foreach (var temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                try
                {
                    if (temperatureRatingType.Name.Equals(insulation))
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRatingType);
                    else
                        PurgeOnly(temperatureRatingType, ignoreSize, ground);
                }
                catch (Exception) { }
            }

            foreach (var item in wireMaterialType.GroundConductorSizes)
            {
                try
                {
                    if (item.ConductorSize.Equals(ignoreSize))
                        wireMaterialType.RemoveGroundConductorSize(item);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns true only when every rating, size, insulation and ground size name is "null".
        /// Empty collections count as valid, so a material with no ratings and no ground sizes
        /// passes.
        /// </summary>
        private static bool IsValidNull(this WireMaterialType wireMaterialType)
        {
            string check = "null";
            foreach (var temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                if (!temperatureRatingType.Name.Equals(check)) return false;

                foreach (var wireSize in temperatureRatingType.WireSizes)
                {
                    if (!wireSize.Size.Equals(check)) return false;
                }

                foreach (var insulationType in temperatureRatingType.InsulationTypes)
                {
                    if (!insulationType.Name.Equals(check)) return false;
                }
            }

            foreach (var groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                if (!groundConductorSize.ConductorSize.Equals(check)) return false;
            }

            return true;
        }

    }

}

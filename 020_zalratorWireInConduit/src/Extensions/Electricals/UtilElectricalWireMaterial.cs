/*
 * Extension methods over the Revit electrical settings that read wire types, wire material types,
 * temperature ratings, wire sizes and insulation levels into lists, and that rename these entries
 * by creating a copy under the new name, moving every wire type that referenced the old entry onto
 * the copy, and deleting the old one. A placeholder material, whose temperature rating, wire size
 * and insulation level are all named with the literal text "null", can be built by
 * AddWireMaterialType and stripped of every other entry by Purge. ClassWireTypes uses that
 * placeholder to park every wire type on it and later write the saved assignments back. The
 * editing methods call Revit API members that change the document, so callers must run them inside
 * an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
namespace zalrator.WireInConduit.Extensions.Electricals
{
    /// <summary>
    /// Entries are found by name, through NameEquals or the two private helpers below, while wire
    /// type assignments are matched by element Id.
    /// </summary>
    internal static class UtilElectricalWireMaterial
    {
        /// <summary>
        /// True when NamingUtils.CompareNames reports the wire size's Size text equal to size,
        /// which it signals with a result of 0.
        /// </summary>
        static bool SizeEquals(this WireSize wireSize, string size)
        {
            return NamingUtils.CompareNames(wireSize.Size, size) == 0;
        }
        /// <summary>
        /// Same comparison as SizeEquals, applied to the ConductorSize text of a ground conductor
        /// size.
        /// </summary>
        static bool ConductorSizeEquals(this GroundConductorSize wireSize, string size)
        {
            return NamingUtils.CompareNames(wireSize.ConductorSize, size) == 0;
        }
        /// <summary>
        /// Get list of wire types from element
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireType> GetWireTypes(this ElectricalSetting electricalSetting)
        {
            // Copies the Revit set into a List so callers can use LINQ and indexing;
            // AddWireMaterialType and ClassWireTypes pair this list with saved values by index.
            var wireTypes = new List<WireType>();
            foreach (WireType wireType in electricalSetting.WireTypes)
                wireTypes.Add(wireType);
            return wireTypes;
        }
        /// <summary>
        /// Get <see cref="WireType"/> by name
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static WireType GetWireTypes(this ElectricalSetting electricalSetting, string name)
        {
            // Returns the first wire type whose name matches, or null when none does; despite the
            // plural method name, this overload yields a single element.
            var wireType = electricalSetting.GetWireTypes().FirstOrDefault(w => w.NameEquals(name));
            return wireType;
        }
        /// <summary>
        /// Get list of wire material types from element
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireMaterialType> GetWireMaterialTypes(this ElectricalSetting electricalSetting)
        {
            // Same copy-to-list pattern as GetWireTypes, applied to the material types held by the
            // electrical setting.
            var wireMaterialTypes = new List<WireMaterialType>();
            foreach (WireMaterialType wireMaterialType in electricalSetting.WireMaterialTypes)
                wireMaterialTypes.Add(wireMaterialType);
            return wireMaterialTypes;
        }
        /// <summary>
        /// Get list of WireConduitType from ElectricalSetting
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <returns></returns>
        public static IList<WireConduitType> WireConduitTypes(this ElectricalSetting electricalSetting)
        {
            var wireConduitTypes = new List<WireConduitType>();
            foreach (WireConduitType wireConduitType in electricalSetting.WireConduitTypes)
                wireConduitTypes.Add(wireConduitType);
            // Unlike the other list getters, this result is sorted by Name with the default string
            // comparer.
            wireConduitTypes = wireConduitTypes.OrderBy(w => w.Name).ToList();
            return wireConduitTypes;
        }
        /// <summary>
        /// Get list of ground conductor sizes from material type
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static List<GroundConductorSize> GetGroundConductorSizes(this WireMaterialType wireMaterialType)
        {
            // Plain copy of the material's ground conductor sizes, in collection order.
            var groundConductorSizes = new List<GroundConductorSize>();
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
                groundConductorSizes.Add(groundConductorSize);
            return groundConductorSizes;
        }
        /// <summary>
        /// Get list of temperature ratings from material
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static List<TemperatureRatingType> GetTemperatureRatings(this WireMaterialType wireMaterialType)
        {
            var temperatureRatings = new List<TemperatureRatingType>();
            foreach (TemperatureRatingType temperatureRating in wireMaterialType.TemperatureRatings)
                temperatureRatings.Add(temperatureRating);
            return temperatureRatings;
        }
        /// <summary>
        /// Get max wire size from temperature
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static WireSize GetMaxWireSize(this TemperatureRatingType temperatureRatingType)
        {
            // Picks the size with the largest Diameter; ties keep collection order because
            // OrderByDescending is stable, and a rating with no sizes makes First throw
            // InvalidOperationException.
            var wireSize = temperatureRatingType.GetWireSizes().OrderByDescending(w => w.Diameter).First();
            return wireSize;
        }
        /// <summary>
        /// Get list of wire sizes from temperature
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static List<WireSize> GetWireSizes(this TemperatureRatingType temperatureRatingType)
        {
            // Plain copy of the rating's wire sizes, in collection order; GetMaxWireSize and
            // RenameWireSize build on it.
            var wireSizes = new List<WireSize>();
            foreach (WireSize wireSize in temperatureRatingType.WireSizes)
                wireSizes.Add(wireSize);
            return wireSizes;
        }
        /// <summary>
        /// Get list of list of insulation types from temperature
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static List<InsulationType> GetInsulationTypes(this TemperatureRatingType temperatureRatingType)
        {
            // Plain copy of the rating's insulation levels, used by the rename and placeholder
            // code for name lookups.
            var insulationTypes = new List<InsulationType>();
            foreach (InsulationType insulationType in temperatureRatingType.InsulationTypes)
                insulationTypes.Add(insulationType);
            return insulationTypes;
        }
        /// <summary>
        /// Rename WireMaterialType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <param name="name">new name</param>
        /// <returns>new WireMaterialType</returns>
        public static WireMaterialType Rename(this WireMaterialType wireMaterialType, string name)
        {
            // Nothing is created when the name already matches, and the same object is returned.
            if (wireMaterialType.NameEquals(name)) return wireMaterialType;
            var electricalSetting = wireMaterialType.Document.Settings.ElectricalSetting;
            // The entry is not renamed in place; a copy is made under the new name. If that name
            // is taken, a counter starting at 2 is appended until the name is free, so when
            // "Copper" exists the result is "Copper 2", then "Copper 3".
            var count = 2;
            var nameOriginal = name;
            while (electricalSetting.GetWireMaterialTypes().Where(w => w.NameEquals(name)).Any())
            {
                name = $"{nameOriginal} {count++}";
            }
            // The copy is made from the old material, so its temperature ratings, sizes and
            // insulation levels carry over to the new one.
            var wireMaterialTypeNew = electricalSetting.AddWireMaterialType(name, wireMaterialType);
            
            // Wire types still pointing at the old material are moved to the copy before the old
            // one is removed, so no wire type is left referencing the removed entry.
            foreach(var wireType in electricalSetting.GetWireTypes())
            {
                var wireTypeMaterial = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM).AsElementId();
                if (wireMaterialType.Id.Equals(wireTypeMaterial))
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, wireMaterialTypeNew.Id);
            }

            // Removal comes last; after this call only the returned object refers to a live entry.
            electricalSetting.RemoveWireMaterialType(wireMaterialType);
            wireMaterialType = null; 
            return wireMaterialTypeNew;
        }
        /// <summary>
        /// Rename TemperatureRatingType
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <param name="name">new name</param>
        /// <returns>new TemperatureRatingType</returns>
        public static TemperatureRatingType Rename(this TemperatureRatingType temperatureRatingType, string name)
        {
            // Same copy, repoint and remove scheme as the material Rename, but the new name only
            // has to be unique among the ratings of this rating's own material type.
            if (temperatureRatingType.NameEquals(name)) return temperatureRatingType;
            var electricalSetting = temperatureRatingType.Document.Settings.ElectricalSetting;
            var wireMaterialType = temperatureRatingType.MaterialType;
            var count = 2;
            var nameOriginal = name;
            while (wireMaterialType.GetTemperatureRatings().Where(t => t.NameEquals(name)).Any())
            {
                name = $"{nameOriginal} {count++}";
            }
            // The new rating is a copy of the old one, added to the same material, so its sizes
            // and insulation levels carry over.
            var temperatureRatingTypeNew = wireMaterialType.AddTemperatureRatingType(name, temperatureRatingType);

            foreach (var wireType in electricalSetting.GetWireTypes())
            {
                var wireTypeMaterial = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM).AsElementId();
                var wireTypeTemperature = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM).AsElementId();
                // A wire type is moved only when both its material and its temperature rating
                // match the renamed rating's owners.
                if (wireMaterialType.Id.Equals(wireTypeMaterial) && temperatureRatingType.Id.Equals(wireTypeTemperature))
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, temperatureRatingTypeNew.Id);
            }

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
            // Returns the same insulation level when the name already matches; otherwise the name
            // is made unique within this rating by the same counter rule.
            if (insulationType.NameEquals(name)) return insulationType;
            var electricalSetting = temperatureRatingType.Document.Settings.ElectricalSetting;
            var wireMaterialType = temperatureRatingType.MaterialType;
            var count = 2;
            var nameOriginal = name;
            while (temperatureRatingType.GetInsulationTypes().Where(t => t.NameEquals(name)).Any())
            {
                name = $"{nameOriginal} {count++}";
            }
            // The new insulation level is created by name only, not copied from the old one, and
            // it is added to this temperature rating.
            var insulationTypenew = temperatureRatingType.AddInsulationType(name);

            foreach (var wireType in electricalSetting.GetWireTypes())
            {
                var wireTypeMaterial = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM).AsElementId();
                var wireTypeTemperature = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM).AsElementId();
                var wireTypeInsulation = wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA).AsElementId();
                // A wire type is moved only when all three ids match: material, temperature rating
                // and insulation level.
                if (wireMaterialType.Id.Equals(wireTypeMaterial) && temperatureRatingType.Id.Equals(wireTypeTemperature) && insulationType.Id.Equals(wireTypeInsulation))
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, insulationTypenew.Id);
            }

            // The old insulation level is removed only after every matching wire type points at
            // the new one.
            temperatureRatingType.RemoveInsulationType(insulationType);
            insulationType = null;
            return insulationTypenew;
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
            // Only the size text is compared, so a call that changes just ampacity or diameter
            // returns the existing size unchanged.
            if (wireSize.SizeEquals(size)) return wireSize;
            var electricalSetting = temperatureRatingType.Document.Settings.ElectricalSetting;
            var wireMaterialType = temperatureRatingType.MaterialType;
            var wireSizes = temperatureRatingType.GetWireSizes();
            var wireSizeFirst = wireSizes.First();
            // Any size already named size or already carrying the requested ampacity is removed
            // first, so afterwards those values belong only to the new entry; a removal that
            // throws is ignored.
            var wireSizeFind = wireSizes.FirstOrDefault(e => e.SizeEquals(size));
            var wireSizeAmpacity = wireSizes.FirstOrDefault(e => e.Ampacity.Equals(ampacity));
            if (wireSizeFind != null)
            {
                try { temperatureRatingType.RemoveWireSize(wireSizeFind); }
                catch { }
            }
            if (wireSizeAmpacity != null)
            {
                try { temperatureRatingType.RemoveWireSize(wireSizeAmpacity); }
                catch { }
            }

            // A "null" placeholder size is added if missing before the new size is created and the
            // old one removed, and it remains in the rating afterwards.
            try { temperatureRatingType.AddWireSizeNull(); }
            catch { }
            
            var wireSizeNew = temperatureRatingType.AddWireSize(size, ampacity, diameter);

            // The old size is removed last. When the ampacity is unchanged, for example renaming a
            // 30 A size, the old size was already matched by ampacity and removed above, so this
            // second attempt throws and is swallowed.
            try { temperatureRatingType.RemoveWireSize(wireSize); }
            catch { }

            return wireSizeNew;
        }
        /// <summary>
        /// Get <see cref="WireMaterialType"/> by name
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static WireMaterialType GetWireMaterialType(this ElectricalSetting electricalSetting, string name)
        {
            // Returns null when no material type matches name.
            var wireType = electricalSetting.GetWireMaterialTypes().FirstOrDefault(w => w.NameEquals(name));
            return wireType;
        }
        /// <summary>
        /// Add null material to <see cref="ElectricalSetting"/>
        /// </summary>
        /// <param name="electricalSetting"></param>
        /// <param name="name">"null"</param>
        /// <returns></returns>
        public static WireMaterialType AddWireMaterialType(this ElectricalSetting electricalSetting, string name = "null")
        {
            // The default name is the literal text "null"; when it is taken, a free variant such
            // as "null 2" is chosen by the counter rule used in Rename.
            var count = 2;
            var nameOriginal = name;
            while (electricalSetting.GetWireMaterialTypes().Where(w => w.NameEquals(name)).Any())
            {
                name = $"{nameOriginal} {count++}";
            }
            
            WireMaterialType wireMaterialTypeNull = null;


            // Snapshot of every wire type's material, temperature rating, insulation level and
            // conductor size name, kept in four parallel lists indexed like wireTypesAssigned, so
            // the assignments can be written back after the temporary reassignment below.
            var elementsMaterial = new List<ElementId>();
            var elementsTemperature = new List<ElementId>();
            var elementsInsulation = new List<ElementId>();
            var wireSize_Max = new List<string>();
            var wireTypesAssigned = electricalSetting.GetWireTypes();
            foreach (var wireType in wireTypesAssigned)
            {
                elementsMaterial.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM).AsElementId());
                elementsTemperature.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM).AsElementId());
                elementsInsulation.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA).AsElementId());
                wireSize_Max.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM).AsString());
            }

            // Each existing material is tried in turn as a template for the placeholder. The list
            // is taken before any copy is added, so copies made in this loop are never used as
            // templates. With no material types the loop does not run and null is returned.
            var wireMaterialTypes = electricalSetting.GetWireMaterialTypes();
            foreach (var wireMaterialSource in wireMaterialTypes)
            {
                // Copy of the current template under the chosen name; a failed attempt removes it
                // at the end of the iteration, so the same name is free for the next try.
                wireMaterialTypeNull = electricalSetting.AddWireMaterialType(name, wireMaterialSource);

                var nameNull = "null";

                // The copy's first temperature rating serves as the template for a "null" rating,
                // which is added only if the copy has none; a copy without ratings makes First
                // throw.
                var temperatureRatingTypeSource = wireMaterialTypeNull.GetTemperatureRatings().First();
                if (!wireMaterialTypeNull.GetTemperatureRatings().Where(e => e.NameEquals(nameNull)).Any())
                {
                    wireMaterialTypeNull.AddTemperatureRatingType(nameNull, temperatureRatingTypeSource);
                }

                // Inside the "null" rating, a "null" wire size with ampacity 0 and diameter 0 and
                // a "null" insulation level are added if missing, so Purge has entries it is
                // allowed to keep.
                foreach (var e in wireMaterialTypeNull.GetTemperatureRatings())
                {
                    if (e.NameEquals(nameNull))
                    {
                        if (!e.GetWireSizes().Where(e => e.SizeEquals(nameNull)).Any())
                        {
                            e.AddWireSize(nameNull, 0, 0);
                        }
                        if (!e.GetInsulationTypes().Where(e => e.NameEquals(nameNull)).Any())
                        {
                            e.AddInsulationType(nameNull);
                        }
                    }
                }

                var temperatureRatingTypeOfNull = wireMaterialTypeNull.GetTemperatureRatings().Where(e => e.NameEquals(nameNull)).First();
                var insulationTypeOfNull = temperatureRatingTypeOfNull.GetInsulationTypes().Where(e => e.NameEquals(nameNull)).First();
                var wireSizeOfNull = temperatureRatingTypeOfNull.GetWireSizes().Where(e => e.SizeEquals(nameNull)).First();
                // Every wire type is pointed at the placeholder entries before purging, so none of
                // them still references a rating, insulation level or size that Purge is about to
                // remove.
                foreach (var wireType in wireTypesAssigned)
                {
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, wireMaterialTypeNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, temperatureRatingTypeOfNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, insulationTypeOfNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, nameNull);
                }

                // The template rating's insulation level names are recorded before Purge runs, so
                // they can be added back below.
                var insulationName = temperatureRatingTypeSource.GetInsulationTypes().Select(i => i.Name).ToList();
                
                // Purge removes every rating and ground conductor size on the copy that is not
                // named "null", and in the "null" rating it removes every other size and
                // insulation level and all correction factors.
                wireMaterialTypeNull.Purge();
                // Any rating in the document whose Id equals the template rating's Id and that has
                // no insulation levels left gets the recorded names added back, each one logged
                // with the rating Id.
                foreach (var w in electricalSetting.GetWireMaterialTypes())
                {
                    foreach (var t in w.GetTemperatureRatings())
                    {
                        if (t.Id.Equals(temperatureRatingTypeSource.Id) && !t.GetInsulationTypes().Any())
                        {
                            foreach (var item in insulationName)
                            {
                                t.AddInsulationType(item);
                                Log.WriteLine($"{t.Id} >>> {item}");
                            }
                        }
                    }
                }

                // Material is cleared to InvalidElementId on every wire type before the saved
                // values are written back, then each wire type receives its own four saved values
                // by matching index.
                foreach (var wireType in wireTypesAssigned)
                {
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, ElementId.InvalidElementId);
                }
                for (int i = 0; i < wireTypesAssigned.Count; i++)
                {
                    var wireType = wireTypesAssigned[i];
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, elementsMaterial[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, elementsTemperature[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, elementsInsulation[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, wireSize_Max[i]);
                }

                // A second purge runs after the wire types have been moved back off the
                // placeholder entries.
                wireMaterialTypeNull.Purge();

                // The attempt succeeds only when every rating, size, insulation level and ground
                // conductor size left on the copy is named "null", and that copy is returned.
                // Otherwise the copy is removed and the next template is tried; if none succeeds
                // the method returns null.
                if (wireMaterialTypeNull.IsValidNull())
                {
                    Log.DebugWriteLine(wireMaterialTypeNull.Name);
                    break;
                }
                electricalSetting.RemoveWireMaterialType(wireMaterialTypeNull);
                wireMaterialTypeNull = null;
            }

            return wireMaterialTypeNull;
        }
        /// <summary>
        /// Add temperature null
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        public static TemperatureRatingType AddTemperatureRatingTypeNull(this WireMaterialType wireMaterialType)
        {
            var nameNull = "null";
            // Get-or-create: returns the existing rating named "null", otherwise copies the
            // material's first rating under that name; a material with no ratings makes First
            // throw.
            if (wireMaterialType.GetTemperatureRatings().Where(e => e.NameEquals(nameNull)).FirstOrDefault() is not TemperatureRatingType temperatureRatingTypeOfNull)
            {
                temperatureRatingTypeOfNull = wireMaterialType.AddTemperatureRatingType(nameNull, wireMaterialType.GetTemperatureRatings().First());
            }
            return temperatureRatingTypeOfNull;
        }
        /// <summary>
        /// Add wire size null to temperature
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static WireSize AddWireSizeNull(this TemperatureRatingType temperatureRatingType)
        {
            var nameNull = "null";
            // Returns the existing "null" size or adds one with ampacity 0 and diameter 0, so
            // repeated calls add it only once.
            if(temperatureRatingType.GetWireSizes().Where(e => e.SizeEquals(nameNull)).FirstOrDefault() is not WireSize wireSizeOfNull)
            {
                wireSizeOfNull = temperatureRatingType.AddWireSize(nameNull, 0, 0);
            }
            return wireSizeOfNull;
        }
        /// <summary>
        /// Add insultation null to temperature
        /// </summary>
        /// <param name="temperatureRatingType"></param>
        /// <returns></returns>
        public static InsulationType AddInsulationTypeNull(this TemperatureRatingType temperatureRatingType)
        {
            var nameNull = "null";
            // Same get-or-create rule for an insulation level named "null", which is added without
            // copying any other level.
            if (temperatureRatingType.GetInsulationTypes().Where(e => e.NameEquals(nameNull)).FirstOrDefault() is not InsulationType insulationTypeOfNull)
            {
                insulationTypeOfNull = temperatureRatingType.AddInsulationType(nameNull);
            }
            return insulationTypeOfNull;
        }
        /// <summary>
        /// Remove temperature ratings, sizes, corrections, insulations and conductor sizes that are not null
        /// </summary>
        /// <param name="wireMaterialType"></param>
        public static void Purge(this WireMaterialType wireMaterialType)
        {
            // Each removal is wrapped in its own try, so a refused removal is skipped silently and
            // the method never reports failure; IsValidNull is how AddWireMaterialType checks the
            // outcome.
            var ignoreSize = "null";
            var ignoreTemperature = "null";
            var ignoreInsulation = "null";
            //clean temperature ratings
            foreach (TemperatureRatingType temperatureRating in wireMaterialType.TemperatureRatings)
                try
                {
                    if (!temperatureRating.NameEquals(ignoreTemperature))
                    {
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRating);
                    }
                    else
                    {
                        // The "null" rating itself is kept and trimmed by the private
                        // TemperatureRatingType overload, which keeps only "null" sizes and
                        // insulation levels.
                        temperatureRating.Purge(ignoreSize, ignoreInsulation);
                    }
                }
                catch (System.Exception) { }

            //clean conductor sizes
            foreach (GroundConductorSize conductorSize in wireMaterialType.GroundConductorSizes)
                try { if (!conductorSize.ConductorSizeEquals(ignoreSize))wireMaterialType.RemoveGroundConductorSize(conductorSize); }
                catch (System.Exception) { }
        }
        /// <summary>
        /// Remove null Temperature ratings, WireSize, Insulation and conductor sizes
        /// </summary>
        /// <param name="wireMaterialType"></param>
        public static void PurgeNull(this WireMaterialType wireMaterialType)
        {
            // Mirror image of Purge: entries named "null" are the ones removed, while ratings with
            // other names keep their correction factors and lose only their "null" sizes and
            // insulation levels through PurgeOnly.
            var size = "null";
            var temperature = "null";
            var insulation = "null";
            //clean temperature ratings
            foreach (TemperatureRatingType temperatureRating in wireMaterialType.TemperatureRatings)
                try
                {
                    if (temperatureRating.NameEquals(temperature))
                    {
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRating);
                    }
                    else
                    {
                        temperatureRating.PurgeOnly(size, insulation);
                    }
                }
                catch (System.Exception) { }

            //clean conductor sizes
            foreach (GroundConductorSize conductorSize in wireMaterialType.GroundConductorSizes)
                try { if (conductorSize.ConductorSizeEquals(size)) wireMaterialType.RemoveGroundConductorSize(conductorSize); }
                catch (System.Exception) { }
        }

        /// <summary>
        /// Holds every wire type on the placeholder material between construction and Dispose.
        /// Construction builds the placeholder, records each wire type's material, temperature
        /// rating, insulation level and conductor size name, then points every wire type at the
        /// "null" entries; Dispose writes the recorded values back by index and deletes the
        /// placeholder.
        /// </summary>
        public class ClassWireTypes
        {
            public ClassWireTypes(Document document)
            {
                this.document = document;
                Initialize();
            }
            /// <summary>
            /// Placeholder created by Initialize; it stays null when AddWireMaterialType finds no
            /// valid placeholder, and then Dispose restores nothing and removes nothing.
            /// </summary>
            WireMaterialType wireMaterialTypeNull = null;
            public Document document { get; }

            /// <summary>
            /// Parallel lists with one entry per wire type, in GetWireTypes order at the time
            /// Initialize ran.
            /// </summary>
            List<ElementId> material;
            List<ElementId> temperature;
            List<ElementId> insulation;
            List<string> sizemax;
            public void Initialize()
            {
                material = new List<ElementId>();
                temperature = new List<ElementId>();
                insulation = new List<ElementId>();
                sizemax = new List<string>();
                var electricalSetting = document.Settings.ElectricalSetting;
                
                var nameNull = "null";
                // The placeholder is created before the snapshot; AddWireMaterialType writes the
                // wire types' own assignments back before it returns, so the snapshot below holds
                // their real values, not placeholder ones.
                var wireMaterialTypeNull = electricalSetting.AddWireMaterialType(nameNull);
                if (wireMaterialTypeNull == null)
                    return;
                // These First calls throw if the placeholder lacks a "null" rating, insulation
                // level or size.
                var temperatureRatingTypeOfNull = wireMaterialTypeNull.GetTemperatureRatings().Where(e => e.NameEquals(nameNull)).First();
                var insulationTypeOfNull = temperatureRatingTypeOfNull.GetInsulationTypes().Where(e => e.NameEquals(nameNull)).First();
                var wireSizeOfNull = temperatureRatingTypeOfNull.GetWireSizes().Where(e => e.SizeEquals(nameNull)).First();

                this.wireMaterialTypeNull = wireMaterialTypeNull;

                var wireTypesAssigned = electricalSetting.GetWireTypes();
                foreach (var wireType in wireTypesAssigned)
                {
                    material.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM).AsElementId());
                    temperature.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM).AsElementId());
                    insulation.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA).AsElementId());
                    sizemax.Add(wireType.get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM).AsString());
                }
                // Reassignment starts only after the snapshot loop has recorded every wire type.
                foreach (var wireType in wireTypesAssigned)
                {
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, wireMaterialTypeNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, temperatureRatingTypeOfNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, insulationTypeOfNull.Id);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, nameNull);
                }
            }
            public void Dispose()
            {
                var electricalSetting = document.Settings.ElectricalSetting;
                var wireTypesAssigned = electricalSetting.GetWireTypes();
                // Values are matched by position, so the wire types must keep the order they had
                // at Initialize; if wire types have been removed since then, indexing
                // wireTypesAssigned throws ArgumentOutOfRangeException.
                for (int i = 0; i < material.Count; i++)
                {
                    var wireType = wireTypesAssigned[i];
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, material[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, temperature[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, insulation[i]);
                    wireType.SetParameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, sizemax[i]);
                }
                // The placeholder is deleted only after the wire types have been moved off it.
                if (wireMaterialTypeNull != null)
                    electricalSetting.RemoveWireMaterialType(wireMaterialTypeNull);
            }
        }

        /// <summary>
        /// If WireMaterialType is a Valid Null WireMaterialType
        /// </summary>
        /// <param name="wireMaterialType"></param>
        /// <returns></returns>
        static bool IsValidNull(this WireMaterialType wireMaterialType)
        {
            // Returns false at the first rating, size, insulation level or ground conductor size
            // whose name is not "null"; a material with none of these passes.
            var nameNull = "null";
            foreach (TemperatureRatingType temperatureRating in wireMaterialType.TemperatureRatings)
            {
                if (!temperatureRating.NameEquals(nameNull))
                    return false;
                foreach (WireSize wire in temperatureRating.WireSizes)
                    if (!wire.SizeEquals(nameNull))
                        return false;
                foreach (InsulationType insulation in temperatureRating.InsulationTypes)
                    if (!insulation.NameEquals(nameNull))
                        return false;
            }
            foreach (GroundConductorSize conductorSize in wireMaterialType.GroundConductorSizes)
                if (!conductorSize.ConductorSizeEquals(nameNull))
                    return false;
            return true;
        }
        /// <summary>
        /// Remove corrections, and sizes and insulations that are not ignored
        /// </summary>
        static void Purge(this TemperatureRatingType temperatureRating, string ignoreSize = "", string ignoreInsulation = "")
        {
            //You must leave at least one instance of either a WireSize or a CorrectionFactor associated with a Temperature Rating.
            for (int j = 0; j < 10; j++)
            {
                // The enclosing loop repeats the whole cleanup 10 times, so removals that threw in
                // one pass are tried again after other entries have gone; anything still failing
                // after the last pass is left in place.
                try
                {
                    // Sizes whose text differs from ignoreSize are removed, and each failure is
                    // caught on its own so one refused removal does not stop the rest.
                    foreach (WireSize wire in temperatureRating.WireSizes)
                        if (!wire.SizeEquals(ignoreSize))
                            try { temperatureRating.RemoveWireSize(wire); }
                            catch (System.Exception) { }
                }
                catch (System.Exception) { }

                try
                {
                    // All correction factors are removed, with no names kept, and this sweep
                    // repeats up to 10 times within each pass.
                    for (int k = 0; k < 10; k++)
                        foreach (CorrectionFactor corrections in temperatureRating.CorrectionFactors)
                            try { temperatureRating.RemoveCorrectionFactor(corrections); }
                            catch (System.Exception) { }
                }
                catch (System.Exception) { }
                //You must leave at least one Insulation Level associated with a Temperature Rating.
                foreach (InsulationType insulation in temperatureRating.InsulationTypes)
                    if (!insulation.NameEquals(ignoreInsulation))
                        try { temperatureRating.RemoveInsulationType(insulation); }
                        catch (System.Exception) { }
            }
        }
        /// <summary>
        /// Inverse of the private Purge: removes only the wire sizes named Size and the insulation
        /// levels named Insulation, leaves correction factors alone, and uses the same 10 repeated
        /// passes with swallowed failures.
        /// </summary>
        static void PurgeOnly(this TemperatureRatingType temperatureRating, string Size = "", string Insulation = "")
        {
            for (int j = 0; j < 10; j++)
            {
                try
                {
                    foreach (WireSize wire in temperatureRating.WireSizes)
                        if (wire.SizeEquals(Size))
                            try { temperatureRating.RemoveWireSize(wire); }
                            catch (System.Exception) { }
                }
                catch (System.Exception) { }
                // Insulation levels are removed after sizes in each pass, and a removal that
                // throws is tried again in the next pass.
                foreach (InsulationType insulation in temperatureRating.InsulationTypes)
                    if (insulation.NameEquals(Insulation))
                        try { temperatureRating.RemoveInsulationType(insulation); }
                        catch (System.Exception) { }
            }
        }
    }
}

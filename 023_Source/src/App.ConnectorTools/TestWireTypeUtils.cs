/*
 * Extension methods over the Revit electrical settings that read wire types, wire material types,
 * temperature ratings, wire sizes, insulation types and ground conductor sizes, and that rename or
 * prune those entries while keeping wire types pointed at valid ones. The Ensure... methods rename
 * by adding a copy under a free name, moving matching wire types onto it and removing the old
 * entry. CreateWireMaterialType builds a material type that holds only entries named by
 * StringTable.Text154(), and RemoveNonMatchingRatings and HasOnlyWireMaterialNeeded prune and
 * check it. MaterialTypeSession uses that material type to point every wire type at it for a
 * while. It snapshots their material, rating, insulation and size values first, and Restore writes
 * them back by index.
 */
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Diagnostics.CodeAnalysis;

namespace App.ConnectorTools
{
    /// <summary>
    /// Both overloads of SameSizeAs count two sizes as equal exactly when NamingUtils.CompareNames
    /// returns zero, so matching follows that helper's rules and not plain string equality.
    /// </summary>
    internal static class WireElectricalExtensions
    {
        private static bool SameSizeAs(this WireSize s, String name)
        {
            return NamingUtils.CompareNames(s.Size, name) == 0;
        }

        private static bool SameSizeAs(this GroundConductorSize s, String size)
        {
            return NamingUtils.CompareNames(s.ConductorSize, size) == 0;
        }

        /// <summary>
        /// Copies the WireTypes collection into a list, so callers can index it, use LINQ, or
        /// change wire types while holding a stable list. The other Get... helpers below do the
        /// same for their own collections.
        /// </summary>
        public static IList<WireType> GetWireTypes(this ElectricalSetting setting)
        {
            List<WireType> list = new List<WireType>();
            foreach (WireType wireType in setting.WireTypes)
            {
                list.Add(wireType);
            }
            return list;
        }

        /// <summary>
        /// Returns the first wire type whose name matches through IsNameEqual, or null if none
        /// matches.
        /// </summary>
        public static WireType FindWireType(this ElectricalSetting setting, string wireType)
        {
            return setting.GetWireTypes().FirstOrDefault(x => x.IsNameEqual(wireType));
        }

        public static IList<WireMaterialType> GetWireMaterialTypes(this ElectricalSetting setting)
        {
            List<WireMaterialType> list = new List<WireMaterialType>();
            foreach (WireMaterialType wireMaterialType in setting.WireMaterialTypes)
            {
                list.Add(wireMaterialType);
            }
            return list;
        }

        /// <summary>
        /// Sorts with the default string comparer, so the order can differ from the NamingUtils
        /// comparison used elsewhere in this class.
        /// </summary>
        public static IList<WireConduitType> GetSortedWireConduitTypes(this ElectricalSetting setting)
        {
            List<WireConduitType> list = new List<WireConduitType>();
            foreach (WireConduitType wireConduitType in setting.WireConduitTypes)
            {
                list.Add(wireConduitType);
            }
            list = list.OrderBy(x => x.Name).ToList();
            return list;
        }

        public static List<GroundConductorSize> GetGroundConductorSizes(this WireMaterialType wireMaterialType)
        {
            List<GroundConductorSize> list = new List<GroundConductorSize>();
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                list.Add(groundConductorSize);
            }
            return list;
        }

        public static List<TemperatureRatingType> GetTemperatureRatings(this WireMaterialType wireMaterialType)
        {
            List<TemperatureRatingType> list = new List<TemperatureRatingType>();
            foreach (TemperatureRatingType temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                list.Add(temperatureRatingType);
            }
            return list;
        }

        /// <summary>
        /// The size with the greatest Diameter wins. If several sizes share that diameter, the one
        /// listed first is kept. First throws InvalidOperationException when the rating has no wire
        /// sizes.
        /// </summary>
        public static WireSize GetLargestWireSize(this TemperatureRatingType temperatureRatingType)
        {
            return temperatureRatingType.GetWireSizes().OrderByDescending(x => x.Diameter).First();
        }

        public static List<WireSize> GetWireSizes(this TemperatureRatingType temperatureRatingType)
        {
            List<WireSize> list = new List<WireSize>();
            foreach (WireSize wireSize in temperatureRatingType.WireSizes)
            {
                list.Add(wireSize);
            }
            return list;
        }

        public static List<InsulationType> GetInsulationTypes(this TemperatureRatingType temperatureRatingType)
        {
            List<InsulationType> list = new List<InsulationType>();
            foreach (InsulationType insulationType in temperatureRatingType.InsulationTypes)
            {
                list.Add(insulationType);
            }
            return list;
        }

        /// <summary>
        /// Renames a material type by replacing it and returns the entry to use from then on. The
        /// old object is removed from the settings, so callers must switch to the returned value.
        /// </summary>
        public static WireMaterialType EnsureWireMaterialType(this WireMaterialType wireMaterialType, string name)
        {
            // Nothing changes when the name already matches, and the same instance comes back.
            if (wireMaterialType.IsNameEqual(name)) return wireMaterialType;
            var document = wireMaterialType.Document;
            var electricalSetting = document.Settings.ElectricalSetting;

            // If the target name belongs to another material type, a suffix is added: "Cu" becomes
            // "Cu" + StringTable.Text30() + "2", then "...3", until no existing name matches.
            string nameval = name;
            int t = 2;
            while (electricalSetting.GetWireMaterialTypes().Where(x => x.IsNameEqual(nameval)).Any())
            {
                nameval = $"{name}{StringTable.Text30()}{t++}";
            }

            // The copy is added under the free name, taking its contents from the old type, before
            // any wire type is moved.
            var wireMaterialTypeNew = electricalSetting.AddWireMaterialType(nameval, wireMaterialType);

            var wireTypes = electricalSetting.GetWireTypes();

            // Every wire type that used the old material is pointed at the copy before the old one
            // is removed, so none keeps a reference to a deleted entry.
            foreach (var wireType in wireTypes)
            {
                var materialId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId();

                if (wireMaterialType.Id.Equals(materialId))
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, wireMaterialTypeNew.Id);
                }
            }

            electricalSetting.RemoveWireMaterialType(wireMaterialType);
            wireMaterialType = null;
            return wireMaterialTypeNew;
        }

        /// <summary>
        /// Does the same replace-and-rename as EnsureWireMaterialType, one level down. Only names
        /// of ratings under the same material are checked for clashes.
        /// </summary>
        public static TemperatureRatingType EnsureTemperatureRatingType(this TemperatureRatingType temperatureRatingType, string name)
        {
            if (temperatureRatingType.IsNameEqual(name)) return temperatureRatingType;
            var document = temperatureRatingType.Document;
            var electricalSetting = document.Settings.ElectricalSetting;
            var wireMaterialType = temperatureRatingType.MaterialType;

            string nameval = name;
            int t = 2;
            while (wireMaterialType.GetTemperatureRatings().Where(x => x.IsNameEqual(nameval)).Any())
            {
                nameval = $"{name}{StringTable.Text30()}{(t++)}";
            }

            var temperatureRatingTypeNew = wireMaterialType.AddTemperatureRatingType(nameval, temperatureRatingType);

            var wireTypes = electricalSetting.GetWireTypes();

            foreach (var wireType in wireTypes)
            {
                var materialId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId();
                var wireTemperatureRatingId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM).AsElementId();

                // A wire type moves to the new rating only if both its material and its rating
                // match. A rating id alone is not enough.
                if (wireMaterialType.Id.Equals(materialId) &&
                    temperatureRatingType.Id.Equals(wireTemperatureRatingId))
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM, temperatureRatingTypeNew.Id);
                }
            }

            // The old rating is removed from its material after the wire types are moved, and the
            // copy is returned.
            wireMaterialType.RemoveTemperatureRatingType(temperatureRatingType);
            temperatureRatingType = null;
            return temperatureRatingTypeNew;
        }

        /// <summary>
        /// Renames an insulation type within the given rating. Unlike the rating and material
        /// versions, the new insulation type is added by name only and copies nothing from the old
        /// one.
        /// </summary>
        public static InsulationType EnsureInsulationType(this TemperatureRatingType temperatureRatingType, InsulationType insulationType, string name)
        {
            if (insulationType.IsNameEqual(name)) return insulationType;
            var document = insulationType.Document;
            var electricalSetting = document.Settings.ElectricalSetting;
            var wireMaterialType = temperatureRatingType.MaterialType;

            string nameval = name;
            int t = 2;
            while (temperatureRatingType.GetInsulationTypes().Where(x => x.IsNameEqual(nameval)).Any())
            {
                nameval = $"{name}{StringTable.Text30()}{t++}";
            }

            var insulationTypeNew = temperatureRatingType.AddInsulationType(nameval);

            var wireTypes = electricalSetting.GetWireTypes();

            foreach (var wireType in wireTypes)
            {
                var materialId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId();
                var wireTemperatureRatingId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM).AsElementId();
                var wireInsulationId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_INSULATION_PARAM).AsElementId();

                // Wire types are moved only when material, rating and insulation all match, so
                // wire types under other ratings keep their insulation.
                if (wireMaterialType.Id.Equals(materialId) &&
                    temperatureRatingType.Id.Equals(wireTemperatureRatingId) &&
                    insulationType.Id.Equals(wireInsulationId))
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_INSULATION_PARAM, insulationTypeNew.Id);
                }
            }

            temperatureRatingType.RemoveInsulationType(insulationType);
            insulationType = null;
            return insulationTypeNew;
        }

        /// <summary>
        /// Replaces the size entry in a rating with one named name that has the given ampacity and
        /// diameter, and returns the new entry. The passed wireSize is returned unchanged only when
        /// it already has that name.
        /// </summary>
        public static WireSize EnsureWireSize(this TemperatureRatingType temperatureRatingType, WireSize wireSize, String name, long ampacity, double diameter)
        {
            if (wireSize.SameSizeAs(name)) return wireSize;

            var wireSizeFirst = temperatureRatingType.GetWireSizes().First();
            // Existing sizes can collide with the new one by name or by ampacity, and both kinds
            // are removed. If the same entry matches both ways, it is kept only under
            // wireSizeByName, so it is not removed twice.
            var wireSizeByName = temperatureRatingType.GetWireSizes().FirstOrDefault(x => x.SameSizeAs(name));
            var wireSizeByAmpacity = temperatureRatingType.GetWireSizes().FirstOrDefault(x => x.Ampacity.Equals(ampacity));
            if (wireSizeByName != null && wireSizeByAmpacity != null && wireSizeByAmpacity.SameSizeAs(name)) wireSizeByAmpacity = null;

            if (wireSizeByName != null)
            {
                temperatureRatingType.RemoveWireSize(wireSizeByName);
            }

            if (wireSizeByAmpacity != null)
            {
                temperatureRatingType.RemoveWireSize(wireSizeByAmpacity);
            }

            try
            {
                // Makes sure the placeholder size named by StringTable.Text154() exists before the
                // new size is added. Any exception here is swallowed and the add still runs.
                temperatureRatingType.EnsureDefaultWireSize();
            }
            catch
            {

            }

            var wireSizeNew = temperatureRatingType.AddWireSize(name, ampacity, diameter);
            return wireSizeNew;
        }

        public static WireMaterialType FindWireMaterialType(this ElectricalSetting setting, string wireMaterialType)
        {
            return setting.GetWireMaterialTypes().FirstOrDefault(x => x.IsNameEqual(wireMaterialType));
        }

        /// <summary>
        /// Looks for a material type whose only rating, wire size, insulation type and ground size
        /// are the ones named by StringTable.Text154(). Each existing material type is tried in
        /// turn as the source of a copy under a free name. The first copy that passes
        /// HasOnlyWireMaterialNeeded is returned. Failed copies are removed, and null comes back if
        /// none passes or no material type exists.
        /// </summary>
        public static WireMaterialType CreateWireMaterialType(this ElectricalSetting setting, string wireMaterialNameReplace = "null")
        {
            string wireMaterialTypeName = wireMaterialNameReplace;
            int t = 2;
            // Adds a numeric suffix to the requested name until it is free, the same way as
            // EnsureWireMaterialType.
            while (setting.GetWireMaterialTypes().Where(x => x.IsNameEqual(wireMaterialTypeName)).Any())
            {
                wireMaterialTypeName = $"{wireMaterialNameReplace}{StringTable.Text30()}{(t++)}";
            }
            var wireMaterialTypeNull = default(WireMaterialType);

            // Restore WireTypes
            var wireTypeMaterialIds = new List<ElementId>();
            // These four lists are filled in the same order as wireTypes, so index i in each one
            // belongs to wireTypes[i]. The restore loop below depends on that.
            var wireTypeTemperatureIds = new List<ElementId>();
            var wireTypeInsulationIds = new List<ElementId>();
            var wireTypeSizes = new List<String>();
            var wireTypes = setting.GetWireTypes();
            foreach (var wireType in wireTypes)
            {
                wireTypeMaterialIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId());
                wireTypeTemperatureIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM).AsElementId());
                wireTypeInsulationIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_INSULATION_PARAM).AsElementId());
                wireTypeSizes.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM).AsString());
            }

            foreach (var wireMaterialType in setting.GetWireMaterialTypes())
            {
                wireMaterialTypeNull = setting.AddWireMaterialType(wireMaterialTypeName, wireMaterialType);

                string copperSizing = StringTable.Text154();

                // The copy's first rating is used as the template for the placeholder rating. Its
                // insulation names are also saved below, before pruning.
                var temperatureRating = wireMaterialTypeNull.GetTemperatureRatings().First();
                if (!wireMaterialTypeNull.GetTemperatureRatings().Where(x => x.IsNameEqual(copperSizing)).Any())
                {
                    wireMaterialTypeNull.AddTemperatureRatingType(copperSizing, temperatureRating);
                }

                // Only the placeholder rating gets a placeholder wire size (ampacity 0, diameter
                // 0) and a placeholder insulation type. Each is added only if it is missing.
                foreach (var temperatureRatingType in wireMaterialTypeNull.GetTemperatureRatings())
                {
                    if (temperatureRatingType.IsNameEqual(copperSizing))
                    {
                        if (!temperatureRatingType.GetWireSizes().Where(x => x.SameSizeAs(copperSizing)).Any())
                        {
                            temperatureRatingType.AddWireSize(copperSizing, 0, 0);
                        }
                        if (!temperatureRatingType.GetInsulationTypes().Where(x => x.IsNameEqual(copperSizing)).Any())
                        {
                            temperatureRatingType.AddInsulationType(copperSizing);
                        }
                    }
                }

                var temperatureRatingTypeClaw = wireMaterialTypeNull.GetTemperatureRatings().Where(x => x.IsNameEqual(copperSizing)).First();
                var insulationTypeclaw = temperatureRatingTypeClaw.GetInsulationTypes().Where(x => x.IsNameEqual(copperSizing)).First();
                var wireSizeclaw = temperatureRatingTypeClaw.GetWireSizes().Where(x => x.SameSizeAs(copperSizing)).First();

                // Every wire type is pointed at the copy and its placeholder rating, insulation
                // and size. During the pruning that follows, wire types then reference only the
                // placeholder entries.
                foreach (var wireType in wireTypes)
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, wireMaterialTypeNull.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM, temperatureRatingTypeClaw.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_INSULATION_PARAM, insulationTypeclaw.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM, copperSizing);
                }

                // The insulation names are read before pruning, because RemoveNonMatchingRatings
                // removes the non-placeholder ratings of the copy.
                var insulationTypeNames = temperatureRating.GetInsulationTypes().Select(x => x.Name).ToList();
                wireMaterialTypeNull.RemoveNonMatchingRatings();

                // Any rating in any material that has the same id as the template rating but no
                // insulation types left gets the saved insulation names added back, and each
                // addition is logged.
                foreach (var wireMaterial in setting.GetWireMaterialTypes())
                {
                    foreach (var temperature in wireMaterial.GetTemperatureRatings())
                    {
                        if (temperature.Id.Equals(temperatureRating.Id) && !temperature.GetInsulationTypes().Any())
                        {
                            foreach (var insulationTypeName in insulationTypeNames)
                            {
                                temperature.AddInsulationType(insulationTypeName);
                                Log.WriteLine($"{temperature.Id}, {insulationTypeName}");
                            }
                        }
                    }
                }

                // Clears the material on every wire type before writing the saved values back, so
                // each wire type goes from no material to its original one.
                foreach (var wireType in wireTypes)
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, ElementId.InvalidElementId);
                }

                // Writes each wire type's captured material, rating, insulation and size back by
                // index.
                for (int i = 0; i < wireTypes.Count; i++)
                {
                    var wireType = wireTypes[i];
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, wireTypeMaterialIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM, wireTypeTemperatureIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_INSULATION_PARAM, wireTypeInsulationIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM, wireTypeSizes[i]);
                }
                // Prunes again after the restore, then checks that only placeholder entries are
                // left. On success the loop stops and this copy is returned.
                wireMaterialTypeNull.RemoveNonMatchingRatings();

                if (wireMaterialTypeNull.HasOnlyWireMaterialNeeded())
                {
                    Log.DebugWriteLine(wireMaterialTypeNull.Name ?? "");
                    break;
                }

                // A copy that still holds other entries is removed, and the variable is cleared so
                // null is returned if no later source succeeds.
                setting.RemoveWireMaterialType(wireMaterialTypeNull);
                wireMaterialTypeNull = null;
            }

            return wireMaterialTypeNull;
        }

        /// <summary>
        /// Returns the rating named by StringTable.Text154(), adding it as a copy of the first
        /// rating if it is missing. First throws when the material has no ratings at all.
        /// </summary>
        public static TemperatureRatingType EnsureDefaultTemperatureRating(this WireMaterialType wireMaterialType)
        {
            var name = StringTable.Text154();
            var temperatureRatingTypeClaw = wireMaterialType.GetTemperatureRatings().Where(x => x.IsNameEqual(name)).FirstOrDefault();
            if (temperatureRatingTypeClaw == default)
            {
                temperatureRatingTypeClaw = wireMaterialType.AddTemperatureRatingType(name, wireMaterialType.GetTemperatureRatings().First());
            }
            return temperatureRatingTypeClaw;
        }

        /// <summary>
        /// Returns the placeholder wire size, adding it with ampacity 0 and diameter 0 if it is
        /// missing. Calling it again does not add a second one.
        /// </summary>
        public static WireSize EnsureDefaultWireSize(this TemperatureRatingType temperatureRatingType)
        {
            var name = StringTable.Text154();
            var wireSizeClawreeen = temperatureRatingType.GetWireSizes().Where(x => x.SameSizeAs(name)).FirstOrDefault();
            if (wireSizeClawreeen == default)
            {
                wireSizeClawreeen = temperatureRatingType.AddWireSize(name, 0, 0);
            }
            return wireSizeClawreeen;
        }

        /// <summary>
        /// Returns the placeholder insulation type, adding it by name if it is missing.
        /// </summary>
        public static InsulationType EnsureDefaultInsulationType(this TemperatureRatingType temperatureRatingType)
        {
            var name = StringTable.Text154();
            var insulationTypeClawreeen = temperatureRatingType.GetInsulationTypes().Where(x => x.IsNameEqual(name)).FirstOrDefault();
            if (insulationTypeClawreeen == default)
            {
                insulationTypeClawreeen = temperatureRatingType.AddInsulationType(name);
            }
            return insulationTypeClawreeen;
        }

        /// <summary>
        /// Removes every rating whose name differs from the placeholder. In a placeholder rating it
        /// strips every wire size and insulation type but the placeholder, and all correction
        /// factors. It also removes every ground conductor size that is not the placeholder. Each
        /// removal that throws is swallowed, and the walk goes on.
        /// </summary>
        public static void RemoveNonMatchingRatings(this WireMaterialType wireMaterialType)
        {
            var claw = StringTable.Text154();
            var name = StringTable.Text154();
            var clawreeen = StringTable.Text154();
            var temperatureRatings = wireMaterialType.TemperatureRatings;
            foreach (TemperatureRatingType temperatureRating in temperatureRatings)
            {
                try
                {
                    if (!temperatureRating.IsNameEqual(name))
                    {
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRating);
                    }
                    else
                    {
                        temperatureRating.RemoveAllOtherThanNmb(claw, clawreeen);
                    }
                }
                catch (Exception e)
                {
                }
            }
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                try
                {
                    if (!groundConductorSize.SameSizeAs(claw))
                    {
                        wireMaterialType.RemoveGroundConductorSize(groundConductorSize);
                    }
                }
                catch (Exception e)
                {

                }
            }

        }

        /// <summary>
        /// Does the reverse of RemoveNonMatchingRatings. It removes ratings and ground sizes that
        /// do match the placeholder, and removes the placeholder sizes and insulation from the
        /// other ratings. Errors are swallowed in the same way.
        /// </summary>
        public static void RemoveMatchingRatings(this WireMaterialType wireMaterialType)
        {
            var claw = StringTable.Text154();
            var name = StringTable.Text154();
            var clawreeen = StringTable.Text154();
            var temperatureRatings = wireMaterialType.TemperatureRatings;
            foreach (TemperatureRatingType temperatureRating in temperatureRatings)
            {
                try
                {
                    if (temperatureRating.IsNameEqual(name))
                    {
                        wireMaterialType.RemoveTemperatureRatingType(temperatureRating);
                    }
                    else
                    {
                        temperatureRating.RemoveAllOtherOPThanNmb(claw, clawreeen);
                    }
                }
                catch (Exception e)
                {

                }
            }
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                try
                {
                    if (groundConductorSize.SameSizeAs(claw))
                    {
                        wireMaterialType.RemoveGroundConductorSize(groundConductorSize);
                    }
                }
                catch (Exception e)
                {

                }
            }

        }

        /// <summary>
        /// Returns true only if every rating, wire size, insulation type and ground conductor size
        /// of the material matches the placeholder name. A material with no ratings and no ground
        /// sizes also returns true.
        /// </summary>
        private static bool HasOnlyWireMaterialNeeded(this WireMaterialType wireMaterialType)
        {
            var name = StringTable.Text154();

            foreach (TemperatureRatingType temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                if (!temperatureRatingType.IsNameEqual(name)) return false;
                foreach (WireSize wireSize in temperatureRatingType.WireSizes)
                {
                    if (!wireSize.SameSizeAs(name)) return false;
                }
                foreach (InsulationType insulationType in temperatureRatingType.InsulationTypes)
                {
                    if (!insulationType.IsNameEqual(name)) return false;
                }
            }
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                if (!groundConductorSize.SameSizeAs(name)) return false;
            }
            return true;
        }

        /// <summary>
        /// Each of the ten outer passes sweeps wire sizes, then correction factors, then insulation
        /// types. Any entry whose removal threw in one pass is tried again in the next.
        /// </summary>
        private static void RemoveAllOtherThanNmb(this TemperatureRatingType temperatureRatingType, String nameNmb = "", String claw = "")
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    foreach (WireSize wireSize in temperatureRatingType.WireSizes)
                    {
                        // Wire sizes are kept when they match nameNmb, and insulation types are
                        // kept when they match claw. Both callers pass the same placeholder name
                        // for the two.
                        if (!wireSize.SameSizeAs(nameNmb))
                        {
                            try
                            {
                                temperatureRatingType.RemoveWireSize(wireSize);
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
                try
                {
                    // Correction factors are removed whatever their names, across up to ten inner
                    // passes inside each outer pass.
                    for (int j = 0; j < 10; j++)
                    {
                        foreach (CorrectionFactor correctionFactor in temperatureRatingType.CorrectionFactors)
                        {
                            try
                            {
                                temperatureRatingType.RemoveCorrectionFactor(correctionFactor);
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
                foreach (InsulationType insulationType in temperatureRatingType.InsulationTypes)
                {
                    if (!insulationType.IsNameEqual(claw))
                    {
                        try
                        {
                            temperatureRatingType.RemoveInsulationType(insulationType);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the opposite filter to RemoveAllOtherThanNmb. It removes only the wire sizes that
        /// match nameNmb and the insulation types that match claw, over ten passes, and leaves
        /// correction factors alone.
        /// </summary>
        private static void RemoveAllOtherOPThanNmb(this TemperatureRatingType temperatureRatingType, String nameNmb = "", String claw = "")
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    foreach (WireSize wireSize in temperatureRatingType.WireSizes)
                    {
                        if (wireSize.SameSizeAs(nameNmb))
                        {
                            try
                            {
                                temperatureRatingType.RemoveWireSize(wireSize);
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
                foreach (InsulationType insulationType in temperatureRatingType.InsulationTypes)
                {
                    if (insulationType.IsNameEqual(claw))
                    {
                        try
                        {
                            temperatureRatingType.RemoveInsulationType(insulationType);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves all wire types onto the placeholder material type for a while and can move them
        /// back. The constructor calls Apply, and Restore undoes it.
        /// </summary>
        public class MaterialTypeSession
        {
            /// <summary>
            /// All settings are read through this document.
            /// </summary>
            private readonly Document document;
            /// <summary>
            /// Holds the placeholder material created by Apply. Restore removes it, and it stays
            /// unchanged if creation returned null.
            /// </summary>
            private WireMaterialType wireMaterialType;
            /// <summary>
            /// These lists are parallel and are indexed in the order returned by GetWireTypes at
            /// the time of Apply.
            /// </summary>
            private List<ElementId> wireTypeMaterialIds;
            private List<ElementId> wireTypeTemperatureIds;
            private List<ElementId> wireTypeInsulationIds;
            private List<String> wireTypeSizes;

            public Document Document => document;

            public MaterialTypeSession(Document document)
            {
                this.document = document;
                Apply();
            }

            /// <summary>
            /// Clears the snapshot lists, then gets or builds the placeholder material. If
            /// CreateWireMaterialType returns null, the lists stay empty and no wire type is
            /// changed.
            /// </summary>
            public void Apply()
            {
                wireTypeMaterialIds = new List<ElementId>();
                wireTypeTemperatureIds = new List<ElementId>();
                wireTypeInsulationIds = new List<ElementId>();
                wireTypeSizes = new List<String>();
                var setting = Document.Settings.ElectricalSetting;
                var name = StringTable.Text154();
                var wireMaterialTypeNew = setting.CreateWireMaterialType(name);
                if (wireMaterialTypeNew == null) return;
                // Finds the placeholder rating, insulation type and size. First throws if any of
                // them is missing, and that stops Apply before any wire type changes.
                var temperatureRatingType = wireMaterialTypeNew.GetTemperatureRatings().Where(x => x.IsNameEqual(name)).First();
                var insulationType = temperatureRatingType.GetInsulationTypes().Where(x => x.IsNameEqual(name)).First();
                temperatureRatingType.GetWireSizes().Where(x => x.SameSizeAs(name)).First();
                wireMaterialType = wireMaterialTypeNew;

                // Values are captured before any wire type is changed, so the snapshot holds the
                // state Restore should bring back.
                foreach (var wireType in setting.GetWireTypes())
                {
                    wireTypeMaterialIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId());
                    wireTypeTemperatureIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM).AsElementId());
                    wireTypeInsulationIds.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_INSULATION_PARAM).AsElementId());
                    wireTypeSizes.Add(wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM).AsString());
                }

                foreach (var wireType in setting.GetWireTypes())
                {
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, wireMaterialTypeNew.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM, temperatureRatingType.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_INSULATION_PARAM, insulationType.Id);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM, name);
                }
            }

            /// <summary>
            /// Writes the saved values back by position. This relies on GetWireTypes returning the
            /// same wire types in the same order as during Apply. With an empty snapshot no wire
            /// type is touched.
            /// </summary>
            public void Restore()
            {
                var setting = Document.Settings.ElectricalSetting;
                for (int i = 0; i < wireTypeMaterialIds.Count; i++)
                {
                    var wireType = setting.GetWireTypes()[i];
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM, wireTypeMaterialIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM, wireTypeTemperatureIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_INSULATION_PARAM, wireTypeInsulationIds[i]);
                    wireType.SetBuiltInParameterValue(BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM, wireTypeSizes[i]);
                }
                // Removes the placeholder material only after every wire type has been pointed
                // back at its saved material.
                if (wireMaterialType != null) setting.RemoveWireMaterialType(wireMaterialType);
            }
        }
    }
}

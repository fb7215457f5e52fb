/*
 * Extension methods over Revit electrical circuits and documents that read wire types, split a
 * circuit's wire size text into per-conductor sizes, and collect circuits, switch systems and
 * connected family instances. The hot, neutral and ground size methods each call GetWireSizes,
 * which splits WireSizeString and cleans every piece with ClearString; the chosen piece is then
 * reformatted by NormalizeSize. The panel lookups share one test: a connected family instance
 * whose circuit start slot parameter string equals its own name. GetParameterLookup merges
 * circuit, wire type and panel or equipment parameters into one name-keyed dictionary. No state is
 * kept between calls; every method reads the model again.
 */
namespace App.ConnectorTools
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Resources;
    using zalrator.WireInConduit.Revit.Extensions;

    internal static class ElectricalSystemExtensions {
        private const string WireSizeStringSeparator = "-#";
        private const char WireSizeStringSizeSeparator = '#';
        private const string WireSizeUIDefaultSeparator = ", ";
        private const string WireRunOfDefaultSeparator = "runs of";

        /// <summary>
        /// Gives a circuit that has no wire type the first wire type listed in the document's
        /// electrical settings. A null circuit, a circuit that already has a wire type, or an empty
        /// wire type collection leaves the model unchanged. Setting WireType changes the model, so
        /// Revit requires the caller to have a transaction open.
        /// </summary>
        public static void SetDefaultWireType(this ElectricalSystem electricalSystem) {
            if (electricalSystem == null)
                return;
            if (electricalSystem.WireType == null) {
                // The return inside the loop makes this a "take the first" over a non-generic
                // collection.
                foreach (WireType item in electricalSystem.Document.Settings.ElectricalSetting.WireTypes) {
                    electricalSystem.WireType = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the circuit has no wire type, and the size callers
        /// test for that null. A null circuit is not checked here and throws.
        /// StringSplitOptions.None keeps empty pieces, so each entry stays in its conductor
        /// position: callers read index 0 for hot, 1 for neutral and 2 for ground.
        /// </summary>
        public static List<string> GetWireSizes(this ElectricalSystem electricalSystem) {
            if (electricalSystem.WireType != null) {
                var list = electricalSystem.WireSizeString.Split(new[] { StringTable.Text309() }, System.StringSplitOptions.None).ToList();
                return list.Select(s => ClearString(s)).ToList();
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Trims the piece, splits it on Text310 and keeps only the last part, then strips '#' from
        /// both ends. A last part of "#12" therefore becomes "12". If the separator is absent, the
        /// whole trimmed piece is the last part.
        /// </summary>
        private static string ClearString(string value) {
            var parts = value.Trim().Split(new[] { StringTable.Text310() }, System.StringSplitOptions.None);
            return parts[parts.Length - 1].Trim(WireSizeStringSizeSeparator);
        }

        /// <summary>
        /// Returns the first size entry, normalized. When RunsNumber is above 1 it is prefixed with
        /// the run count and electricalBreak55, so 2 runs of "12" give "2", the separator and "12".
        /// With no wire type or zero hot conductors the Text9 fallback is returned.
        /// </summary>
        public static string GetHotWireSize(this ElectricalSystem electricalSystem) {
            var list = electricalSystem.GetWireSizes();
            var index = 0;
            // Split always yields at least one entry, so index 0 exists whenever the list is not
            // null.
            if (list != null && electricalSystem.HotConductorsNumber > 0) {
                var stringResult = list[index].NormalizeSize();
                if (electricalSystem.RunsNumber > 1)
                    stringResult = $"{electricalSystem.RunsNumber}{StringTable.electricalBreak55()}{stringResult}";
                return stringResult;
            }
            return StringTable.Text9();
        }

        public static string GetNeutralWireSize(this ElectricalSystem electricalSystem) {
            var list = electricalSystem.GetWireSizes();
            var index = 1;
            // The neutral size is the second entry, with the same run-count prefix as the hot
            // size. The conductor count comes from GetNeutralConductorsNumber, not from the
            // NeutralConductorsNumber property.
            if (list != null && electricalSystem.GetNeutralConductorsNumber() > 0) {
                var stringResult = list[index].NormalizeSize();
                if (electricalSystem.RunsNumber > 1)
                    stringResult = $"{electricalSystem.RunsNumber}{StringTable.electricalBreak55()}{stringResult}";
                return stringResult;
            }
            return StringTable.Text9();
        }
        /// <summary>
        /// The ground size has no run-count prefix. It returns the Text9 fallback when there is no
        /// wire type or no ground conductor.
        /// </summary>
        public static string GetGroundWireSize(this ElectricalSystem electricalSystem) {
            var list = electricalSystem.GetWireSizes();
            var index = 2;
            if (list != null && electricalSystem.GroundConductorsNumber > 0) {
                // With NeutralConductorsNumber equal to 0 the index drops from 2 to 1, so the
                // ground size is read from the second entry.
                if (electricalSystem.NeutralConductorsNumber == 0)
                    index--;
                return list[index].NormalizeSize();
            }
            return StringTable.Text9();
        }
        /// <summary>
        /// Reformats a size string and calls itself once on the last segment of a multiplied size.
        /// When the text cannot be handled, the trimmed input comes back unchanged.
        /// </summary>
        public static string NormalizeSize(this string value) {
            var chars = StringTable.Text9();
            value = value.Trim();
            // Text containing electricalBreakPhysical is passed through as is, with no number
            // parsing.
            if (value.Contains(StringTable.electricalBreakPhysical()))
                return value;
            // Detection and rejoining use electricalBreak55, but the split itself is on the letter
            // 'x'. Only whether the first piece parses as an integer matters; the parsed count is
            // not used afterwards.
            if (value.Contains(StringTable.electricalBreak55())) {
                var values = value.Split('x');
                if (!int.TryParse(values[0], out var count)) {
                    return value;
                }
                values[values.Length - 1] = values[values.Length - 1].NormalizeSize();
                return string.Join(StringTable.electricalBreak55(), values);
            }
            // Collects the leading run of digits, dots and commas after the Text9 starting text
            // and stops at the first other character. In "12 AWG" the scan takes "12" and stops at
            // the space.
            foreach (var c in value) {
                if ((c >= '0' && c <= '9') || (c == '.') || (c == ','))
                    chars += c;
                else
                    break;
            }
            var result = 0.0;
            try {
                // Text291 is replaced by Text4 before an invariant-culture parse. Any parse
                // exception falls back to the trimmed input.
                result = double.Parse(chars.Replace(StringTable.Text291(), StringTable.Text4()), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch {
                return value;
            }
            // double.ToString() without a culture formats with the current culture, so the same
            // replacement is applied again afterwards. The round trip through double drops
            // formatting such as trailing zeros in the fraction.
            chars = result
                .ToString().Replace(StringTable.Text291(), StringTable.Text4());
            return chars;
        }
        public static string GetWireTypeDescription(this ElectricalSystem electricalSystem) {
            return FormatWireType(electricalSystem);
        }
        /// <summary>
        /// Returns null when the circuit has no wire type; otherwise returns whatever
        /// GetWireTypeNote gives for that type.
        /// </summary>
        public static string FormatWireType(this ElectricalSystem electricalSystem) {
            var wireType = electricalSystem.WireType;
            return wireType?.GetWireTypeNote();
        }
        public static bool IsWireTypeValid(this ElectricalSystem electricalSystem) {
            var wireType = electricalSystem.WireType;
            // False when there is no wire type; otherwise the result of ElementNameHelper on the
            // type decides.
            return wireType != null && wireType.ElementNameHelper();
        }
        /// <summary>
        /// Never returns null: a null circuit or a missing wire type both give string.Empty.
        /// </summary>
        public static string GetWireTypeNameOrEmpty(this ElectricalSystem electricalSystem) {
            if (electricalSystem == null)
                return string.Empty;
            var wireType = electricalSystem.WireType;
            if(wireType is not null)
                return wireType.Name;
            return string.Empty;
        }

        /* Utils */

        public static List<ElectricalSystem> GetElectricalSystems(this Document document) {
            // Every ElectricalSystem element in the document, whatever its category.
            return new FilteredElementCollector(document).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();
        }

        public static List<ElectricalSystem> GetWireElectricalSystems(this Document document) {
            // Only ElectricalSystem elements in the electrical circuit category; the category
            // filter narrows GetElectricalSystems.
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ElectricalCircuit).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();
        }

        public static List<ElectricalSystem> GetConduitElectricalSystems(this Document document) {
            // Only ElectricalSystem elements in the internal circuits category.
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ElectricalInternalCircuits).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().ToList();
        }
        public static List<MEPSystem> GetMepSystems(this Document document) {
            // Switch systems, returned as MEPSystem rather than ElectricalSystem.
            return new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_SwitchSystem).OfClass(typeof(MEPSystem)).Cast<MEPSystem>().ToList();
        }

        /// <summary>
        /// Walks the circuit's element set and keeps only FamilyInstance members. Any exception is
        /// swallowed, and the instances gathered before it are returned. The result is never null
        /// and may be empty.
        /// </summary>
        public static List<FamilyInstance> GetConnectedFamilyInstances(this ElectricalSystem electricalSystem) {
            var equipments = new List<FamilyInstance>();
            try {
                if (electricalSystem.Elements != null) {

                    var iterator = electricalSystem.Elements.ForwardIterator();
                    iterator.Reset();
                    while (iterator.MoveNext()) {
                        if (iterator.Current is FamilyInstance familyInstance)
                            equipments.Add(familyInstance);
                    }
                }
            }
            catch { }
            return equipments;
        }

        public static string GetElementName(this ElectricalSystem electricalSystem) {
            return electricalSystem.Name;
        }

        private static bool IsDummy(this ElectricalSystem electricalSystem) {
            var name = electricalSystem.Name;
            return name.StartsWith(StringTable.systemDummyStart()) && name.EndsWith(StringTable.systemDummyEnd());
        }

        /// <summary>
        /// Returns the name of the first connected instance whose RBS_ELEC_CIRCUIT_START_SLOT
        /// string equals its own name. If none matches, the circuit's PanelName is returned.
        /// </summary>
        public static string GetPanelName(this ElectricalSystem electricalSystem) {
            foreach (var equipment in electricalSystem.GetConnectedFamilyInstances()) {
                var result = equipment.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT);
                if (result != null && result.AsString() == equipment.Name) {
                    return equipment.Name;
                }
            }
            return electricalSystem.PanelName;
        }

        /// <summary>
        /// Uses the same start-slot test as GetPanelName, but returns the instance itself. It falls
        /// back to BaseEquipment, which can be null, so callers such as GetParameterLookup check
        /// for null.
        /// </summary>
        public static FamilyInstance GetPanelOrEquipment(this ElectricalSystem electricalSystem) {
            foreach (var equipment in electricalSystem.GetConnectedFamilyInstances()) {
                var result = equipment.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT);
                if (result != null && result.AsString() == equipment.Name) {
                    return equipment;
                }
            }
            return electricalSystem.BaseEquipment;
        }

        /// <summary>
        /// True only when the start-slot test matches a connected instance. There is no
        /// BaseEquipment fallback, so a circuit with base equipment but no match gives false.
        /// </summary>
        public static bool HasPanelInstance(this ElectricalSystem electricalSystem) {
            foreach (var equipment in electricalSystem.GetConnectedFamilyInstances()) {
                var result = equipment.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT);
                if (result != null && result.AsString() == equipment.Name) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the wire type's parameters into a list; the list is empty when the circuit has no
        /// wire type.
        /// </summary>
        private static List<Parameter> GetParametersWireType(this ElectricalSystem electricalSystem) {
            var list = new List<Parameter>();
            var wireType = electricalSystem.WireType;
            if (wireType != null) {
                foreach (Parameter parameter in wireType.ParametersMap) {
                    list.Add(parameter);
                }
            }
            return list;
        }

        /// <summary>
        /// Parameters are gathered in a fixed order: circuit first, then wire type, then panel or
        /// equipment. Because each add is guarded by ContainsKey, the first parameter seen under a
        /// name wins; a name found on both the circuit and the wire type maps to the circuit's
        /// parameter. Parameters whose Definition is not an InternalDefinition are skipped.
        /// </summary>
        public static Dictionary<string, Parameter> GetParameterLookup(this ElectricalSystem electricalSystem) {
            var dictionary = new Dictionary<string, Parameter>();
            var list = new List<Parameter>();

            foreach (Parameter parameter in electricalSystem.ParametersMap) {
                list.Add(parameter);
            }

            foreach (Parameter parameter in electricalSystem.GetParametersWireType()) {
                list.Add(parameter);
            }

            var baseEquipments = electricalSystem.GetPanelOrEquipment();
            if (baseEquipments != null) {
                foreach (Parameter parameter in baseEquipments.ParametersMap) {
                    list.Add(parameter);
                }
            }

            foreach (var parameter in list) {
                var definition = parameter.Definition;
                if (definition is InternalDefinition internalDefinition) {
                    var builtIn = internalDefinition.BuiltInParameter;
                    // INVALID marks a parameter that is not built in, so it is keyed only by its
                    // definition name.
                    if (builtIn.Equals(BuiltInParameter.INVALID)) {
                        var name = definition.Name;
                        if (!dictionary.ContainsKey(name))
                            dictionary.Add(name, parameter);
                    }
                    else {
                        var name = definition.Name;
                        if (!dictionary.ContainsKey(name))
                            dictionary.Add(name, parameter);
                        // Built-in parameters may also get a second key, the StringTable alias
                        // from GetParameterName. That second key is added only when the mapping
                        // exists and the alias is not already taken.
                        var nameBuiltIn = builtIn.GetParameterName();
                        if (nameBuiltIn != null && !dictionary.ContainsKey(nameBuiltIn))
                            dictionary.Add(nameBuiltIn, parameter);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Maps a fixed set of built-in electrical and conduit parameters to StringTable names. Any
        /// other value gives null, and GetParameterLookup then adds no alias.
        /// </summary>
        private static string GetParameterName(this BuiltInParameter builtIn) {
            switch (builtIn) {
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_CONDUCTORS_PARAM: return StringTable.parameterRBS_ELEC_NUMBER_OF_CONDUCTORS_PARAM();
                case BuiltInParameter.RBS_ELEC_INDEPENDENT_NUMBER_OF_CONDUCTORS: return StringTable.parameterRBS_ELEC_INDEPENDENT_NUMBER_OF_CONDUCTORS();
                case BuiltInParameter.RBS_ELEC_NEUTRAL_WIRE_NUMBER: return StringTable.parameterRBS_ELEC_NEUTRAL_WIRE_NUMBER();
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES: return StringTable.parameterRBS_ELEC_NUMBER_OF_POLES();
                case BuiltInParameter.RBS_ELEC_GROUND_WIRE_NUMBER: return StringTable.parameterRBS_ELEC_GROUND_WIRE_NUMBER();
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_PHASES: return StringTable.parameterRBS_ELEC_NUMBER_OF_PHASES();
                case BuiltInParameter.RBS_ELEC_SIZING_INSULATION: return StringTable.parameterRBS_ELEC_SIZING_INSULATION();
                case BuiltInParameter.RBS_ELEC_SIZING_MAX_FEEDER_RATING: return StringTable.parameterRBS_ELEC_SIZING_MAX_FEEDER_RATING();
                case BuiltInParameter.RBS_ELEC_SIZING_NOMINAL_CONDUCTOR_SIZES: return StringTable.parameterRBS_ELEC_SIZING_NOMINAL_CONDUCTOR_SIZES();
                case BuiltInParameter.RBS_ELEC_SIZING_WIRE_MATERIAL: return StringTable.parameterRBS_ELEC_SIZING_WIRE_MATERIAL();
                case BuiltInParameter.RBS_ELEC_SIZING_WIRE_TEMP_RATING_CALCULATED: return StringTable.parameterRBS_ELEC_SIZING_WIRE_TEMP_RATING_CALCULATED();
                case BuiltInParameter.RBS_ELEC_WIRE_SIZES: return StringTable.parameterRBS_ELEC_WIRE_SIZES();
                case BuiltInParameter.RBS_ELEC_SELECTED_CONDUCTOR_SIZE_PARAM: return StringTable.parameterRBS_ELEC_SELECTED_CONDUCTOR_SIZE_PARAM();
                case BuiltInParameter.RBS_ELEC_SIZING_WIRE_TEMP_RATING: return StringTable.parameterRBS_ELEC_SIZING_WIRE_TEMP_RATING();
                case BuiltInParameter.RBS_ELEC_WIRE_OEL_SERVICE_VOLTS: return StringTable.parameterRBS_ELEC_WIRE_OEL_SERVICE_VOLTS();
                case BuiltInParameter.RBS_ELEC_WIRE_NUMBER_OF_SETS_PARAM: return StringTable.parameterRBS_ELEC_WIRE_NUMBER_OF_SETS_PARAM();
                case BuiltInParameter.RBS_ELEC_VOLTAGE_DROP_PERCENT: return StringTable.parameterRBS_ELEC_VOLTAGE_DROP_PERCENT();
                case BuiltInParameter.RBS_ELEC_WIRE_PARALLEL_CONDUCTOR_WIDTH: return StringTable.parameterRBS_ELEC_WIRE_PARALLEL_CONDUCTOR_WIDTH();
                case BuiltInParameter.RBS_ELEC_SIZING_ACTUAL_AMPACITY_OF_WIRE: return StringTable.parameterRBS_ELEC_SIZING_ACTUAL_AMPACITY_OF_WIRE();
                case BuiltInParameter.RBS_ELEC_SIZING_ACTUAL_VOLTAGE_DROP: return StringTable.parameterRBS_ELEC_SIZING_ACTUAL_VOLTAGE_DROP();
                case BuiltInParameter.RBS_ELEC_SIZING_SELECTED_TERMINAL_TEMP_RATING: return StringTable.parameterRBS_ELEC_SIZING_SELECTED_TERMINAL_TEMP_RATING();
                case BuiltInParameter.RBS_ELEC_VOLTAGE_DROP: return StringTable.parameterRBS_ELEC_VOLTAGE_DROP();
                case BuiltInParameter.RBS_ELEC_WIRE_TYPE_PARAM: return StringTable.parameterRBS_ELEC_WIRE_TYPE_PARAM();
                case BuiltInParameter.RBS_ELEC_WIRE_TYPE_PARAM_UNIT_LENGTH: return StringTable.parameterRBS_ELEC_WIRE_TYPE_PARAM_UNIT_LENGTH();
                case BuiltInParameter.RBS_CTC_GROUND_CONTINUITY: return StringTable.parameterRBS_CTC_GROUND_CONTINUITY();
                case BuiltInParameter.RBS_CTC_NEUTRAL_SIZING_TO_COMPUTE: return StringTable.parameterRBS_CTC_NEUTRAL_SIZING_TO_COMPUTE();
                default: return null;
            }
        }
        /// <summary>
        /// Same walk as GetConnectedFamilyInstances, but without the try/catch, so exceptions from
        /// the element set reach the caller.
        /// </summary>
        public static List<FamilyInstance> GetSystemFamilyInstances(this MEPSystem mepSystem) {
            var equipments = new List<FamilyInstance>();
            if (mepSystem.Elements != null) {
                var iterator = mepSystem.Elements.ForwardIterator();
                iterator.Reset();
                while (iterator.MoveNext()) {
                    if (iterator.Current is FamilyInstance familyInstance)
                        equipments.Add(familyInstance);
                }
            }
            return equipments;
        }

        public static IList<ElectricalSystem> GetElectricalSystemsOfElement(this Element element) {
            if (element is FamilyInstance familyInstance) {
                // Returns null when the family instance has no MEPModel; elements that are not
                // family instances get an empty list instead.
                return familyInstance.MEPModel?.GetElectricalSystems().ToList();
            }
            return new List<ElectricalSystem>();
        }

        public static IList<ElectricalSystem> GetAssignedElectricalSystems(this Element element) {
            if (element is FamilyInstance familyInstance) {
                // Uses the same null and empty-list cases as GetElectricalSystemsOfElement, but
                // asks the MEP model for assigned systems only.
                return familyInstance.MEPModel?.GetAssignedElectricalSystems().ToList();
            }
            return new List<ElectricalSystem>();
        }

        public static string GetPhaseLabel(this ElectricalSystem electricalSystem) {
            return electricalSystem.PhaseLabel;
        }
    }
}

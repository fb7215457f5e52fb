/*
 * Extension helpers on Revit electrical circuits that read their wiring, find their panel and
 * collect their parameters. For wiring, GetWireSizeListString splits the circuit's wire size
 * string into one size per conductor group. The hot, neutral and ground getters then pick an entry
 * by position and pass it through ToWireString, which turns the size into a plain number. The
 * panel helpers all read the list from GetElectricalElements and apply the same test to it.
 * ParametersMapGetDictionaryElectrical merges circuit, wire type and panel parameters into a
 * dictionary keyed by name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static partial class UtilElectricalSystem
    {
        /// <summary>
        /// Separators used by GetWireSizeListString: entries are split on WIRE_SPLIT_SEPARATOR,
        /// each entry on WIRE_SPLIT, and WIRE_TRIN_PREFIX is trimmed from the size part.
        /// </summary>
        readonly static char WIRE_SPLIT = '-';
        readonly static char WIRE_TRIN_PREFIX = '#';
        readonly static string WIRE_SPLIT_SEPARATOR = ", ";
        readonly static string WIRE_RUNS_OF = "runs of";

        /// <summary>
        /// When the circuit has no wire type, assigns the first wire type in the document's
        /// electrical settings; a circuit that already has one is left untouched. Setting WireType
        /// changes the model, so the call must run inside an open transaction.
        /// </summary>
        public static void UpdateWireTypeWhenIsNotValid(this ElectricalSystem electricalSystem)
        {
            if (electricalSystem == null)
                return;
            if (electricalSystem.WireType == null)
            {
                // If the document defines no wire types, the loop never runs and WireType stays
                // null, so GetWireSizeListString will still return null for this circuit.
                var doc = electricalSystem.Document;
                var electricalSetting = doc.Settings.ElectricalSetting;
                var wireTypes = electricalSetting.WireTypes;
                foreach (WireType wireType in wireTypes)
                {
                    electricalSystem.WireType = wireType;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns one size token per comma-separated entry of WireSizeString, in the order Revit
        /// lists them, or null when the circuit has no wire type. For example "3-#10, 1-#12"
        /// becomes ["10", "12"]. The hot, neutral and ground getters rely on this order.
        /// </summary>
        public static List<string> GetWireSizeListString(this ElectricalSystem electricalSystem)
        {
            if (electricalSystem.WireType != null)
            {
                var str = electricalSystem.WireSizeString;
                // Only the exact two-character separator ", " splits entries, so entries separated
                // by a comma without a following space stay joined in one token.
                var split = str.Split(new string[] { WIRE_SPLIT_SEPARATOR }, StringSplitOptions.None);
                return split.Select(s =>
                {
                    var split = s.Trim().Split(WIRE_SPLIT);
                    var str = split[0].Trim();
                    if (str.Contains(WIRE_RUNS_OF))
                    {
                        var split2 = str.Split(new string[] { WIRE_RUNS_OF }, StringSplitOptions.None);
                        var runs = split2[0].Trim();
                        str = split2[split2.Length - 1].Trim();
                    }
                    // Takes the text after the last '-' and strips '#' from both ends; an entry
                    // without '-' keeps its whole text. Whitespace is not trimmed first, so in "1
                    // - #10" the token is " #10" and the '#' survives. ToWireString then returns
                    // it unchanged because it cannot parse a number from it.
                    return split[split.Length - 1].Trim(WIRE_TRIN_PREFIX);
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Hot conductor size taken from the first list entry, or "" when there is no wire type or
        /// no hot conductors. With more than one run the count is prefixed. The list must have at
        /// least one entry, otherwise the indexer throws.
        /// </summary>
        public static string GetWireSizeHot(this ElectricalSystem electricalSystem)
        {
            var list = electricalSystem.GetWireSizeListString();
            int index = 0;
            if (list != null && electricalSystem.HotConductorsNumber > 0)
            {
                string str = list[index].ToWireString();
                if (electricalSystem.RunsNumber > 1)
                {
                    // Example: RunsNumber 2 and entry "10" give "2x10"; with a single run the
                    // result is just "10".
                    str = $"{electricalSystem.RunsNumber}x{str}";
                }
                return str;
            }
            return "";
        }

        /// <summary>
        /// Neutral size taken from the second list entry, formatted like the hot size including the
        /// runs prefix. It returns "" when there is no wire type or GetNeutralConductorsNumber
        /// reports none.
        /// </summary>
        public static string GetWireSizeNeutral(this ElectricalSystem electricalSystem)
        {
            var list = electricalSystem.GetWireSizeListString();
            int index = 1;
            if (list != null && electricalSystem.GetNeutralConductorsNumber() > 0)
            {
                string str = list[index].ToWireString();
                if (electricalSystem.RunsNumber > 1)
                {
                    str = $"{electricalSystem.RunsNumber}x{str}";
                }
                return str;
            }
            return "";
        }

        /// <summary>
        /// Ground size taken from the list without any runs prefix, or "" when there is no wire
        /// type or no ground conductors.
        /// </summary>
        public static string GetWireSizeGround(this ElectricalSystem electricalSystem)
        {
            var list = electricalSystem.GetWireSizeListString();
            int index = 2; //Splt: "1", "2", "3"
            if (list != null && electricalSystem.GroundConductorsNumber > 0)
            {
                // When the circuit reads zero neutral conductors, the size string has one entry
                // fewer, so the ground entry moves from index 2 to index 1. This test uses the
                // NeutralConductorsNumber property, not GetNeutralConductorsNumber.
                if (electricalSystem.NeutralConductorsNumber == 0) index--; //Split: "1", "3"
                return list[index].ToWireString();
            }
            return "";
        }
        
        /// <summary>
        /// Normalizes a size token to its leading number. "2,50mm²" becomes "2.5", "10" stays "10",
        /// and "4x2,5" becomes "4x2.5". Tokens that contain "/" are returned trimmed but otherwise
        /// as-is.
        /// </summary>
        public static string ToWireString(this string str)
        {
            var sizeStr = "";
            str = str.Trim();
            if (str.Contains("/"))
            {
                return str;
            }
            // Only lowercase 'x' is a multiplier. Each piece before the last is kept as-is, so
            // "2x3x2,5" gives "2x3x2.5", with the last piece normalized by a recursive call.
            if (str.Contains("x"))
            {
                var split = str.Split('x');
                split[split.Length-1] = split[split.Length - 1].ToWireString();
                return string.Join("x", split);
            }
            // Collects the run of digits, '.' and ',' at the start of the string and stops at the
            // first other character, so "12AWG" yields "12".
            foreach (var c in str)
            {
                if ((c >= '0' && c <= '9') || c == '.' || c == ',')
                {
                    sizeStr += c;
                }
                else
                {
                    break;
                }
            }
            var size = 0d;
            // Commas are turned into points and parsed with the invariant culture, so "2,5" and
            // "2.5" both give 2.5. An empty prefix such as in "#10", or a malformed one such as
            // "1.2.3", throws and falls through to the catch.
            try
            {
                size = double.Parse(sizeStr.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // On a parse failure the trimmed input is returned unchanged rather than an empty
                // string.
                return str;
            }
            // double.ToString uses the current culture, so a comma decimal separator is turned
            // back into a point. This also drops trailing zeros: 2.50 is printed as "2.5".
            sizeStr = size.ToString().Replace(",", ".");
            return sizeStr;
        }

        /// <summary>
        /// Same value as GetWireSizeMax.
        /// </summary>
        public static string GetWireSizeData(this ElectricalSystem electricalSystem)
        {
            return electricalSystem.GetWireSizeMax();
        }

        /// <summary>
        /// Reads the max conductor size from the circuit's wire type through UtilElectricalWire;
        /// null when the circuit has no wire type.
        /// </summary>
        public static string GetWireSizeMax(this ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.WireType;
            if (wireType != null)
            {
                return UtilElectricalWire.MaxSizeParameter(wireType);
            }
            return null;
        }

        /// <summary>
        /// Reads the share-ground setting from the circuit's wire type through UtilElectricalWire;
        /// false when the circuit has no wire type.
        /// </summary>
        public static bool GetWireShareGround(this ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.WireType;
            if (wireType != null)
            {
                return UtilElectricalWire.ShareGroundParameter(wireType);
            }
            return false;
        }

        /// <summary>
        /// Every ElectricalSystem element in the document, whatever its category. The next two
        /// methods narrow this to a single category.
        /// </summary>
        public static List<ElectricalSystem> GetElectricalSystemAll(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .ToList();
        }

        /// <summary>
        /// ElectricalSystem elements in the electrical circuit category only.
        /// </summary>
        public static List<ElectricalSystem> GetElectricalSystem(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalCircuit)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .ToList();
        }

        /// <summary>
        /// ElectricalSystem elements in the internal circuits category only.
        /// </summary>
        public static List<ElectricalSystem> GetElectricalInternalCircuits(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalInternalCircuits)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .ToList();
        }

        /// <summary>
        /// Switch systems are collected as MEPSystem, so callers get the base type and use the
        /// MEPSystem overload of GetElectricalElements.
        /// </summary>
        public static List<MEPSystem> GetElectricalSwitchSystem(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_SwitchSystem)
                .OfClass(typeof(MEPSystem))
                .Cast<MEPSystem>()
                .ToList();
        }

        /// <summary>
        /// Connected elements of the circuit that are FamilyInstance; elements of any other type
        /// are skipped.
        /// </summary>
        public static List<FamilyInstance> GetElectricalElements(this ElectricalSystem electricalSystem)
        {
            var elements = new List<FamilyInstance>();

            // Any exception while reading or iterating Elements is swallowed. The caller then gets
            // the instances collected up to that point, possibly an empty list, and never an
            // exception.
            try
            {
                if (electricalSystem.Elements != null)
                {
                    var elementSetIterator = electricalSystem.Elements.ForwardIterator();
                    elementSetIterator.Reset();
                    while (elementSetIterator.MoveNext())
                    {
                        if (elementSetIterator.Current is FamilyInstance familyInstance)
                        {
                            elements.Add(familyInstance);
                        }
                    }
                }
            }
            catch { }

            return elements;
        }
        
        /// <summary>
        /// Name shown for a circuit. If a connected element is its own panel, that is, its panel
        /// name parameter equals its element name, the panel's name is returned. Otherwise the
        /// circuit name is returned, or an empty string when that name is wrapped in angle
        /// brackets.
        /// </summary>
        public static string GetCircuitName(this ElectricalSystem electricalSystem)
        {
            var elements = electricalSystem.GetElectricalElements();

            // The first element in iteration order that passes the panel test wins; GetPanelName,
            // GetPanelFamilyInstance and IsPanel use the same test and order.
            foreach (var element in elements)
            {
                var param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if(param != null && param.AsString() == element.Name)
                    return element.Name;
            }

            if (electricalSystem.IsCircuitNameNull())
                return String.Empty;

            return electricalSystem.Name;
        }

        /// <summary>
        /// True only when the name both starts with '&lt;' and ends with '&gt;'; such names are
        /// treated as having no circuit name.
        /// </summary>
        private static bool IsCircuitNameNull(this ElectricalSystem electricalSystem)
        {
            var name = electricalSystem.Name;
            if (name.StartsWith("<") && name.EndsWith(">"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Panel name from a connected element that passes the panel test, falling back to the
        /// circuit's PanelName property.
        /// </summary>
        public static string GetPanelName(this ElectricalSystem electricalSystem)
        {
            var elements = electricalSystem.GetElectricalElements();

            foreach (var element in elements)
            {
                var param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return element.Name;
            }

            return electricalSystem.PanelName;
        }

        /// <summary>
        /// The connected element that passes the panel test, otherwise the circuit's BaseEquipment,
        /// which can be null. ParametersMapGetDictionaryElectrical relies on this to pick which
        /// element's parameters to add.
        /// </summary>
        public static FamilyInstance GetPanelFamilyInstance(this ElectricalSystem electricalSystem)
        {
            var elements = electricalSystem.GetElectricalElements();

            foreach (var element in elements)
            {
                var param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return element;
            }

            return electricalSystem.BaseEquipment;
        }

        /// <summary>
        /// True when at least one connected element passes the panel test.
        /// </summary>
        public static bool IsPanel(this ElectricalSystem electricalSystem)
        {
            var elements = electricalSystem.GetElectricalElements();

            foreach (var element in elements)
            {
                var param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Parameters of the circuit's wire type, or an empty list when it has none, so callers can
        /// iterate without a null check.
        /// </summary>
        private static List<Parameter> GetWireTypeParametersMap(this ElectricalSystem electricalSystem)
        {
            var parameters = new List<Parameter>();
            var wireType = electricalSystem.WireType;
            if (wireType != null)
            {
                foreach (var parameter in wireType.ParametersMap)
                {
                    parameters.Add(parameter as Parameter);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Builds a name-to-parameter dictionary from the circuit, then its wire type, then its
        /// panel instance. Because a name is only added when it is not yet present, an earlier
        /// source wins: a circuit parameter hides a wire type or panel parameter with the same
        /// name.
        /// </summary>
        public static Dictionary<string, Parameter> ParametersMapGetDictionaryElectrical(this ElectricalSystem electricalSystem)
        {
            var Parameters = new Dictionary<string, Parameter>();
            var ParametersList = new List<Parameter>();
            foreach (var parameter in electricalSystem.ParametersMap)
            {
                ParametersList.Add(parameter as Parameter);
            }
            foreach (var parameter in electricalSystem.GetWireTypeParametersMap())
            {
                ParametersList.Add(parameter as Parameter);
            }
            // Uses the panel test first and BaseEquipment as fallback. When neither yields an
            // element, no panel parameters are added.
            var baseEquipment = electricalSystem.GetPanelFamilyInstance();
            if (baseEquipment != null)
            {
                foreach (var parameter in baseEquipment.ParametersMap)
                {
                    ParametersList.Add(parameter as Parameter);
                }
            }

            foreach (var p in ParametersList)
            {
                var definition = p.Definition;

                // Only parameters whose definition is an InternalDefinition are added; any other
                // definition type is left out of the dictionary.
                if (definition is InternalDefinition internalDefinition)
                {
                    var builtInParameter = internalDefinition.BuiltInParameter;
                    if (builtInParameter.Equals(BuiltInParameter.INVALID))
                    {
                        var name = definition.Name;
                        if (!Parameters.ContainsKey(name))
                        {
                            Parameters.Add(name, p);
                        }
                    }
                    else
                    {
                        {
                            // A built-in parameter is keyed twice. The first key is its
                            // Definition.Name.
                            var name = definition.Name;
                            if (!Parameters.ContainsKey(name))
                            {
                                Parameters.Add(name, p);
                            }
                        }
                        {
                            // The second key is the fixed label from BuiltInParameterName, so the
                            // parameter can be found by that label whatever Definition.Name is.
                            // Parameters without a label get only the first key.
                            var name = BuiltInParameterName(builtInParameter);
                            if (name != null && !Parameters.ContainsKey(name))
                            {
                                Parameters.Add(name, p);
                            }
                        }
                    }
                }
            }
            return Parameters;
        }

        /// <summary>
        /// Fixed label for the built-in parameters listed below; null for any other value, which
        /// tells the caller to add no second key.
        /// </summary>
        private static string BuiltInParameterName(BuiltInParameter builtInParameter)
        {
            switch (builtInParameter)
            {
                case BuiltInParameter.ALL_MODEL_IMAGE: return "Image";
                case BuiltInParameter.ALL_MODEL_TYPE_IMAGE: return "Type Image";
                case BuiltInParameter.KEYNOTE_PARAM: return "Keynote";
                case BuiltInParameter.RBS_ELEC_PANEL_LOCATION_PARAM: return "Location";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEA_PARAM: return "Current Phase A";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEB_PARAM: return "Current Phase B";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEC_PARAM: return "Current Phase C";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NOTES_PARAM: return "Schedule Circuit Notes";
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_ELEMENTS_PARAM: return "Number of Elements";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_FRAME_PARAM: return "Frame";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_DEMAND_CURRENT_PARAM: return "Total Estimated Demand Current";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_CONNECTED_CURRENT_PARAM: return "Total Connected Current";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_DEMAND_FACTOR_PARAM: return "Total Demand Factor";
                case BuiltInParameter.RBS_ELEC_PANEL_SCHEDULE_FOOTER_NOTES_PARAM: return "Schedule Footer Notes";
                case BuiltInParameter.RBS_ELEC_PANEL_SCHEDULE_HEADER_NOTES_PARAM: return "Schedule Header Notes";
                case BuiltInParameter.RBS_ELEC_PANEL_NUMWIRES_PARAM: return "Number of Wires";
                case BuiltInParameter.RBS_ELEC_PANEL_NUMPHASES_PARAM: return "Number of Phases";
                case BuiltInParameter.RBS_ELEC_PANEL_SUBFEED_LUGS_PARAM: return "SubFeed Lugs";
                case BuiltInParameter.RBS_ELEC_PANEL_SUPPLY_FROM_PARAM: return "Supply From";
                case BuiltInParameter.RBS_ELEC_PANEL_MCB_RATING_PARAM: return "MCB Rating";
                case BuiltInParameter.RBS_ELEC_PANEL_FEED_PARAM: return "Feed";
                case BuiltInParameter.RBS_ELEC_LOAD_CLASSIFICATION: return "Load Classification";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM: return "Panel";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER: return "Circuit Number";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_RUNS_PARAM: return "# of Runs";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_HOTS_PARAM: return "# of Hot Conductors";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM: return "# of Neutral Conductors";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_GROUNDS_PARAM: return "# of Ground Conductors";
                case BuiltInParameter.RBS_ELEC_SHARE_NEUTRAL_WIRE: return "Share Neutral Conductor";
                case BuiltInParameter.RBS_ELEC_SHARE_GROUND_WIRE: return "Share Ground Conductor";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NAME: return "Load Name";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NAMING: return "Circuit Naming";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR: return "Circuit Prefix Separator";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX: return "Circuit Prefix";
                case BuiltInParameter.RBS_ELEC_MODIFICATIONS: return "Modifications";
                case BuiltInParameter.RBS_ELEC_ENCLOSURE: return "Enclosure";
                case BuiltInParameter.RBS_ELEC_MAINS: return "Mains";
                case BuiltInParameter.RBS_ELEC_MOUNTING: return "Mounting";
                case BuiltInParameter.RBS_ELEC_SHORT_CIRCUIT_RATING: return "Short Circuit Rating";
                case BuiltInParameter.RBS_ELEC_MAX_POLE_BREAKERS: return "Max Number of Single Pole Breakers";
                case BuiltInParameter.RBS_ELEC_PANEL_NAME: return "Panel Name";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTALESTLOAD_PARAM: return "Total Estimated Demand";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTALLOAD_PARAM: return "Total Connected";
                case BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM: return "Distribution System";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEA: return "Apparent Load Phase A";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEB: return "Apparent Load Phase B";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEC: return "Apparent Load Phase C";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEA: return "True Load Phase A";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEB: return "True Load Phase B";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEC: return "True Load Phase C";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PARAM: return "True Current";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEA_PARAM: return "True Current Phase A";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEB_PARAM: return "True Current Phase B";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEC_PARAM: return "True Current Phase C";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PARAM: return "Apparent Current";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEA_PARAM: return "Apparent Current Phase A";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEB_PARAM: return "Apparent Current Phase B";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEC_PARAM: return "Apparent Current Phase C";
                case BuiltInParameter.RBS_ELEC_VOLTAGE_DROP_PARAM: return "Voltage Drop";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_LENGTH_PARAM: return "Length";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_RATING_PARAM: return "Rating";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM: return "Wire Size";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM: return "Wire Type";
                case BuiltInParameter.RBS_WIRE_MATERIAL_PARAM: return "Material";
                case BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM: return "Temperature Rating";
                case BuiltInParameter.RBS_WIRE_INSULATION_PARAM: return "Insulation";
                case BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM: return "Max Size";
                case BuiltInParameter.RBS_WIRE_NEUTRAL_MULTIPLIER_PARAM: return "Neutral Multiplier";
                case BuiltInParameter.RBS_WIRE_NEUTRAL_INCLUDED_IN_BALANCED_LOAD_PARAM: return "Neutral Included in Balanced Load";
                case BuiltInParameter.RBS_WIRE_NEUTRAL_MODE_PARAM: return "Neutral Size";
                case BuiltInParameter.RBS_WIRE_CONDUIT_TYPE_PARAM: return "Conduit Type";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE: return "System Type";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD: return "True Load";
                case BuiltInParameter.RBS_ELEC_POWER_FACTOR_STATE: return "Power Factor State";
                case BuiltInParameter.RBS_ELEC_POWER_FACTOR: return "Power Factor";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD: return "Apparent Load";
                case BuiltInParameter.RBS_ELEC_BALANCED_LOAD: return "Balanced Load";
                case BuiltInParameter.RBS_ELEC_VOLTAGE: return "Voltage";
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES: return "Number of Poles";
                case BuiltInParameter.RBS_ELECTRICAL_DATA: return "Electrical Data";
                case BuiltInParameter.PHASE_CREATED: return "Phase Created";
                case BuiltInParameter.ALL_MODEL_MODEL: return "Model";
                case BuiltInParameter.ALL_MODEL_MANUFACTURER: return "Manufacturer";
                case BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS: return "Comments";
                case BuiltInParameter.ALL_MODEL_TYPE_COMMENTS: return "Type Comments";
                case BuiltInParameter.ALL_MODEL_URL: return "URL";
                case BuiltInParameter.ALL_MODEL_DESCRIPTION: return "Description";
                case BuiltInParameter.ALL_MODEL_TYPE_MARK: return "Type Mark";
                case BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM: return "Offset from Host";
                case BuiltInParameter.INSTANCE_FREE_HOST_PARAM: return "Host";
                case BuiltInParameter.INSTANCE_ELEVATION_PARAM: return "Elevation from Level";
                case BuiltInParameter.FAMILY_LEVEL_PARAM: return "Level";
                case BuiltInParameter.ALL_MODEL_MARK: return "Mark";
            }
            return null;
        }

        /// <summary>
        /// Same collection as the ElectricalSystem overload, but without the try/catch, so
        /// exceptions from Elements or the iterator reach the caller.
        /// </summary>
        public static List<FamilyInstance> GetElectricalElements(this MEPSystem mepSystem)
        {
            var elements = new List<FamilyInstance>();

            if (mepSystem.Elements != null)
            {
                var elementSetIterator = mepSystem.Elements.ForwardIterator();
                elementSetIterator.Reset();
                while (elementSetIterator.MoveNext())
                {
                    if (elementSetIterator.Current is FamilyInstance familyInstance)
                    {
                        elements.Add(familyInstance);
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// Electrical systems the element belongs to, read through its MEPModel. Returns null for a
        /// FamilyInstance without an MEPModel and an empty list for any other element, so callers
        /// must handle both cases.
        /// </summary>
        public static IList<ElectricalSystem> GetElectricalSystem(this Element element)
        {
            if (element is FamilyInstance familyInstance)
            {
                var mepModel = familyInstance.MEPModel;
                if (mepModel == null) return null;
                return mepModel.GetElectricalSystems().ToList();
            }
            return new List<ElectricalSystem>();
        }

        /// <summary>
        /// Same null and empty-list rules as GetElectricalSystem, but returns the MEPModel's
        /// assigned systems rather than all of its systems.
        /// </summary>
        public static IList<ElectricalSystem> GetAssignedElectricalSystems(this Element element)
        {
            if (element is FamilyInstance familyInstance)
            {
                var mepModel = familyInstance.MEPModel;
                if (mepModel == null) return null;
                return mepModel.GetAssignedElectricalSystems().ToList();
            }
            return new List<ElectricalSystem>();
        }

        /// <summary>
        /// Returns the circuit's PhaseLabel property unchanged.
        /// </summary>
        public static string PhaseLabel(this ElectricalSystem electricalSystem)
        {
            return electricalSystem.PhaseLabel;
        }
    }
}

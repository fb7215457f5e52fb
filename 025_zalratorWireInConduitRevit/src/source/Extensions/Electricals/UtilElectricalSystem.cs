/*
 * Extension helpers for Revit electrical circuits (ElectricalSystem) and their elements. They
 * split a circuit's wire size text into per-conductor sizes and normalize each size, and they
 * gather circuits and switch systems from a document. They also find the panel among a circuit's
 * family instances and merge the parameters of a circuit, its wire type and its panel into one
 * dictionary keyed by name. The hot, neutral and ground getters each reparse the wire size text
 * through GetWireSizeListString, pick an entry by position and format it with ToWireString. Four
 * methods share one panel test: an element whose RBS_ELEC_PANEL_NAME parameter equals its own
 * Name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;
using ElectricalSystem = Autodesk.Revit.DB.Electrical.ElectricalSystem;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static partial class UtilElectricalSystem
    {
        /// <summary>
        /// Splits each comma-separated segment of the wire size text; only the piece after the last
        /// dash is kept as the size.
        /// </summary>
        const char WIRE_SPLIT = '-';
        /// <summary>
        /// Stripped from both ends of the kept size piece, so "#12" becomes "12".
        /// </summary>
        const char WIRE_TRIN_PREFIX = '#';
        /// <summary>
        /// Separator between conductor segments in WireSizeString; it includes the space, so
        /// segments joined by a bare comma are not split apart.
        /// </summary>
        const string WIRE_SPLIT_SEPARATOR = ", ";
        const string WIRE_RUNS_OF = "runs of";

        /// <summary>
        /// Returns one size string per segment of WireSizeString, in the order they appear, or null
        /// when the circuit has no wire type. The hot, neutral and ground getters rely on that
        /// order, reading positions 0, 1 and 2. Splitting always yields at least one segment, so a
        /// non-null list is never empty.
        /// </summary>
        public static List<string> GetWireSizeListString(this ElectricalSystem electricalSystem)
        {
            if (electricalSystem.WireType != null)
            {
                // StringSplitOptions.None keeps empty segments, so "a, , b" gives three entries
                // and the positions stay aligned.
                return electricalSystem.WireSizeString.Split(new string[] { WIRE_SPLIT_SEPARATOR }, System.StringSplitOptions.None)
                     .Select(s =>
                     {
                         // A segment with no dash yields a single piece, and that whole trimmed
                         // segment becomes the size.
                         var split = s.Trim().Split(WIRE_SPLIT);
                         string size = split[0].Trim();

                         if (size.Contains(WIRE_RUNS_OF))
                         {
                             var sizeRuns = size.Split(new string[] { WIRE_RUNS_OF }, System.StringSplitOptions.None);
                             var runs = sizeRuns[0].Trim();
                             size = sizeRuns[sizeRuns.Length - 1].Trim();
                         }

                         // Worked example: segment "3-#10" splits into "3" and "#10"; the last
                         // piece is trimmed of '#' and "10" is returned.
                         var wireSize = split[split.Length - 1].Trim(WIRE_TRIN_PREFIX);
                         return wireSize;
                     })
                     .ToList();
            }
            return null;
        }

        /// <summary>
        /// Returns the first size entry, normalized by ToWireString and prefixed with the run count
        /// when there is more than one run. It returns an empty string when there is no wire type
        /// or no hot conductors. Example: RunsNumber 2 and entry "12" give "2x12".
        /// </summary>
        public static string GetWireSizeHot(this ElectricalSystem electricalSystem)
        {
            var list = GetWireSizeListString(electricalSystem);
            var index = 0;
            if (list != null && electricalSystem.HotConductorsNumber > 0)
            {
                var result = list[index].ToWireString();
                if (electricalSystem.RunsNumber > 1) result = $"{electricalSystem.RunsNumber}x{result}";
                return result;
            }
            return "";
        }

        public static string GetWireSizeNeutral(this ElectricalSystem electricalSystem)
        {
            var list = GetWireSizeListString(electricalSystem);
            var index = 1;
            // The neutral count comes from the GetNeutralConductorsNumber extension here, rather
            // than from the NeutralConductorsNumber property that GetWireSizeGround reads.
            if (list != null && electricalSystem.GetNeutralConductorsNumber() > 0)
            {
                var result = list[index].ToWireString();
                if (electricalSystem.RunsNumber > 1) result = $"{electricalSystem.RunsNumber}x{result}";
                return result;
            }
            return "";
        }

        /// <summary>
        /// Returns the ground size entry normalized by ToWireString, without the run-count prefix
        /// that hot and neutral sizes get. It returns an empty string when there is no wire type or
        /// no ground conductors.
        /// </summary>
        public static string GetWireSizeGround(this ElectricalSystem electricalSystem)
        {
            var list = GetWireSizeListString(electricalSystem);
            var index = 2;
            if (list != null && electricalSystem.GroundConductorsNumber > 0)
            {
                // With no neutral conductors the ground entry is read from position 1 instead of
                // 2, treating the list as hot then ground.
                if (electricalSystem.NeutralConductorsNumber == 0) index--;
                return list[index].ToWireString();
            }
            return "";
        }

        /// <summary>
        /// Separates numbers from the wire string.
        /// </summary>
        public static string ToWireString(this string str)
        {
            // Keeps only the leading number of a size and rewrites it with a dot decimal; any text
            // after the number, such as a unit, is dropped. Example: "2,50 mm" keeps "2,50",
            // parses to 2.5 and returns "2.5".
            var startWith = "";
            str = str.Trim();
            // Sizes containing a slash are returned trimmed but otherwise unchanged, since the
            // number scan would stop at the slash.
            if (str.Contains("/")) return str;
            // For a multiplied size only the part after the last lowercase 'x' is normalized, by
            // recursion; the earlier parts are kept as written. Example: "3x2.50" becomes "3x2.5".
            // An uppercase 'X' is not recognized.
            if (str.Contains("x"))
            {
                var split = str.Split('x');
                split[split.Length - 1] = split[split.Length - 1].ToWireString();
                return string.Join("x", split);
            }

            // Collects the leading run of digits, dots and commas; scanning stops at the first
            // other character.
            foreach (char ch in str)
            {
                if ((ch >= '0' && ch <= '9') || ch == '.' || ch == ',')
                {
                    startWith += ch;
                }
                else break;
            }

            double value = 0;
            // When nothing was collected, or the collected text is not one valid number such as
            // "1.2.3", Parse throws and the trimmed input is returned as is.
            try
            {
                // Commas become dots before parsing with the invariant culture, so "1,5" and "1.5"
                // both read as 1.5.
                value = double.Parse(startWith.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return str;
            }

            // double.ToString uses the current culture, which may write a comma decimal; the
            // replace turns it back into a dot. Trailing zeros are lost, so "4.0" returns "4".
            startWith = value.ToString().Replace(",", ".");
            return startWith;
        }
        /// <summary>
        /// Reads the maximum conductor size from the circuit's wire type through
        /// UtilElectricalWire.MaxSizeParameter; returns null when the circuit has no wire type.
        /// </summary>
        public static string GetWireSizeMax(this ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.WireType;
            return wireType is null ? null : UtilElectricalWire.MaxSizeParameter(wireType);
        }

        /// <summary>
        /// Reads the share-ground setting of the circuit's wire type through
        /// UtilElectricalWire.ShareGroundParameter; returns false when there is no wire type.
        /// </summary>
        public static bool GetWireShareGround(this ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.WireType;
            return wireType is null ? false : UtilElectricalWire.ShareGroundParameter(wireType);
        }

        /// <summary>
        /// Collects every ElectricalSystem in the document with no category or circuit type filter,
        /// unlike GetElectricalSystem and GetElectricalInternalCircuits.
        /// </summary>
        public static List<ElectricalSystem> GetElectricalSystemAll(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .ToList();
        }

        /// <summary>
        /// Get Circuits CircuitType = CircuitType.Circuit
        /// </summary>
        public static List<ElectricalSystem> GetElectricalSystem(this Document doc)
        {
            // "ElectricalSystems" in selection filter (-2008037)
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalCircuit)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .Where(e => e.CircuitType == CircuitType.Circuit)
                .ToList();
        }

        /// <summary>
        /// Uses the same category and class filter as GetElectricalSystem but keeps every circuit
        /// whose CircuitType is not Circuit, so the two lists together cover the category with no
        /// overlap.
        /// </summary>
        public static List<ElectricalSystem> GetElectricalInternalCircuits(this Document doc)
        {
            // "ElectricalSystems" in selection filter (-2008037)
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalCircuit)
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .Where(e => e.CircuitType != CircuitType.Circuit)
                .ToList();
        }

        /// <summary>
        /// Get Electrical Connectors MEPSystem
        /// </summary>
        public static List<MEPSystem> GetElectricalSwitchSystem(this Document doc)
        {
            // "MEPSystems" in selection filter (-2008101)
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_SwitchSystem)
                .OfClass(typeof(MEPSystem))
                .Cast<MEPSystem>()
                .ToList();
        }

        /// <summary>
        /// Walks the circuit's Elements set and keeps only FamilyInstance members, in iterator
        /// order. Any exception during the walk is caught and the elements collected so far are
        /// returned, so callers always get a list, possibly empty.
        /// </summary>
        public static List<FamilyInstance> GetElectricalElements(this ElectricalSystem electricalSystem)
        {
            var elements = new List<FamilyInstance>();
            try
            {
                // A null Elements set gives an empty list.
                if (electricalSystem.Elements != null)
                {
                    var iterator = electricalSystem.Elements.ForwardIterator();
                    // Reset puts the iterator before the first element, so the first MoveNext
                    // lands on it.
                    iterator.Reset();
                    while (iterator.MoveNext())
                    {
                        var element = iterator.Current as FamilyInstance;
                        if (element != null)
                        {
                            elements.Add(element);
                        }
                    }
                }
            }
            catch
            {
            }
            return elements;
        }

        /// <summary>
        /// Returns the name of the first circuit element that passes the panel test. Otherwise it
        /// returns an empty string when the circuit's Name is a placeholder in angle brackets, or
        /// else the circuit's Name.
        /// </summary>
        public static string GetCircuitName(this ElectricalSystem electricalSystem)
        {
            foreach (var element in electricalSystem.GetElectricalElements())
            {
                // Panel test shared with GetPanelName, GetPanelFamilyInstance and IsPanel: the
                // element's own RBS_ELEC_PANEL_NAME value must equal its Name. The first match in
                // element order wins.
                Parameter param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return element.Name;
            }

            if (IsCircuitNameNull(electricalSystem)) return string.Empty;

            return electricalSystem.Name;
        }

        /// <summary>
        /// True when the name both starts with '&lt;' and ends with '&gt;', for example
        /// "&lt;A&gt;".
        /// </summary>
        static bool IsCircuitNameNull(this ElectricalSystem electricalSystem)
        {
            var name = electricalSystem.Name;
            return name.StartsWith("<") && name.EndsWith(">");
        }

        /// <summary>
        /// Same lookup as GetCircuitName, but falls back to the circuit's PanelName with no
        /// placeholder check.
        /// </summary>
        public static string GetPanelName(this ElectricalSystem electricalSystem)
        {
            foreach (var element in electricalSystem.GetElectricalElements())
            {
                Parameter param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return element.Name;
            }

            return electricalSystem.PanelName;
        }

        /// <summary>
        /// Returns the first circuit element that passes the panel test, or else the circuit's
        /// BaseEquipment, which may be null.
        /// </summary>
        public static FamilyInstance GetPanelFamilyInstance(this ElectricalSystem electricalSystem)
        {
            foreach (var element in electricalSystem.GetElectricalElements())
            {
                Parameter param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return element;
            }

            return electricalSystem.BaseEquipment;
        }

        /// <summary>
        /// True only when some circuit element passes the panel test; BaseEquipment is not
        /// consulted.
        /// </summary>
        public static bool IsPanel(this ElectricalSystem electricalSystem)
        {
            foreach (var element in electricalSystem.GetElectricalElements())
            {
                Parameter param = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (param != null && param.AsString() == element.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Merges parameters into one dictionary keyed by name, reading the circuit, then its wire
        /// type, then its panel instance. A key is added only when it is absent, so the first
        /// parameter seen for a name wins and circuit parameters shadow same-named wire type or
        /// panel parameters. Parameters whose definition is not an InternalDefinition are skipped.
        /// </summary>
        public static Dictionary<string, Autodesk.Revit.DB.Parameter> ParametersMapGetDictionaryElectrical(this ElectricalSystem electricalSystem)
        {
            var dict = new Dictionary<string, Autodesk.Revit.DB.Parameter>();

            var parameters = new List<Autodesk.Revit.DB.Parameter>();

            foreach (Autodesk.Revit.DB.Parameter p in electricalSystem.ParametersMap)
            {
                parameters.Add(p);
            }

            var wireType = electricalSystem.WireType;

            if (wireType != null)
            {
                foreach (Autodesk.Revit.DB.Parameter p in wireType.ParametersMap)
                {
                    parameters.Add(p);
                }
            }
            // The panel comes from GetPanelFamilyInstance, so it is either a circuit element that
            // passes the panel test or the circuit's BaseEquipment.
            var panelFamilyInstance = electricalSystem.GetPanelFamilyInstance();
            if (panelFamilyInstance != null)
            {
                foreach (Autodesk.Revit.DB.Parameter p in panelFamilyInstance.ParametersMap)
                {
                    parameters.Add(p);
                }
            }

            foreach (Autodesk.Revit.DB.Parameter p in parameters)
            {
                var definition = p.Definition;
                var internalDefinition = definition as InternalDefinition;
                if (internalDefinition == null) continue;

                var builtInParameter = internalDefinition.BuiltInParameter;
                // Parameters not tied to a built-in parameter report INVALID and are keyed by
                // their definition name only.
                if (builtInParameter.Equals(BuiltInParameter.INVALID))
                {
                    var name = definition?.Name;
                    if (!dict.ContainsKey(name))
                        dict.Add(name, p);
                }
                else
                {
                    // Built-in parameters get up to two keys: the definition name and the fixed
                    // label from BuiltInParameterName, so a lookup by that label works whatever
                    // the definition name is. Example: RBS_ELEC_VOLTAGE is stored under its
                    // definition name and also under "Voltage".
                    var original = definition.Name;
                    if (!dict.ContainsKey(original))
                        dict.Add(original, p);

                    var builtInParameterName = BuiltInParameterName(builtInParameter);
                    if (builtInParameterName != null && !dict.ContainsKey(builtInParameterName))
                        dict.Add(builtInParameterName, p);
                }
            }

            return dict;
        }

        /// <summary>
        /// Maps a fixed set of circuit, wire, panel and common model parameters to English labels.
        /// INVALID and every unlisted value give null, and the caller then adds no second key.
        /// </summary>
        static string BuiltInParameterName(BuiltInParameter builtInParameter)
        {
            switch (builtInParameter)
            {
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM: return "Panel";
                case BuiltInParameter.RBS_ELEC_PANEL_FEED_PARAM: return "Feed";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER: return "Circuit Number";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE: return "System Type";
                case BuiltInParameter.RBS_ELEC_LOAD_CLASSIFICATION: return "Load Classification";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NAME: return "Load Name";

                case BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES: return "Number of Poles";
                case BuiltInParameter.RBS_ELEC_PANEL_NUMWIRES_PARAM: return "Number of Wires";
                case BuiltInParameter.RBS_ELEC_PANEL_NUMPHASES_PARAM: return "Number of Phases";
                case BuiltInParameter.RBS_ELEC_VOLTAGE: return "Voltage";
                case BuiltInParameter.RBS_ELEC_VOLTAGE_DROP_PARAM: return "Voltage Drop";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_RATING_PARAM: return "Rating";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_LENGTH_PARAM: return "Length";

                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM: return "Wire Type";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM: return "Wire Size";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_RUNS_PARAM: return "# of Runs";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_HOTS_PARAM: return "# of Hot Conductors";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_GROUNDS_PARAM: return "# of Ground Conductors";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM: return "# of Neutral Conductors";
                case BuiltInParameter.RBS_ELEC_WIRE_MAX_CONDUCTOR_SIZE: return "Max Size";
                case BuiltInParameter.RBS_ELEC_WIRE_MATERIAL: return "Material";
                case BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_RATING: return "Temperature Rating";
                case BuiltInParameter.RBS_ELEC_WIRE_INSULATION: return "Insulation";
                case BuiltInParameter.RBS_ELEC_WIRE_NEUTRAL_MULTIPLIER: return "Neutral Multiplier";
                case BuiltInParameter.RBS_ELEC_WIRE_NEUTRAL_INCLUDED_IN_BALANCED_LOAD: return "Neutral Included in Balanced Load";
                case BuiltInParameter.RBS_ELEC_WIRE_NEUTRAL_MODE: return "Neutral Size";
                case BuiltInParameter.RBS_ELEC_WIRE_CONDUIT_TYPE: return "Conduit Type";
                case BuiltInParameter.RBS_ELEC_WIRE_SHARE_NEUTRAL: return "Share Neutral Conductor";
                case BuiltInParameter.RBS_ELEC_WIRE_SHARE_GROUND: return "Share Ground Conductor";

                case BuiltInParameter.ALL_MODEL_MODEL: return "Model";
                case BuiltInParameter.ALL_MODEL_MANUFACTURER: return "Manufacturer";
                case BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS: return "Comments";
                case BuiltInParameter.ALL_MODEL_TYPE_COMMENTS: return "Type Comments";
                case BuiltInParameter.ALL_MODEL_URL: return "URL";
                case BuiltInParameter.ALL_MODEL_DESCRIPTION: return "Description";
                case BuiltInParameter.KEYNOTE_PARAM: return "Keynote";
                case BuiltInParameter.ALL_MODEL_TYPE_MARK: return "Type Mark";
                case BuiltInParameter.ALL_MODEL_TYPE_IMAGE: return "Type Image";
                case BuiltInParameter.ALL_MODEL_IMAGE: return "Image";
                case BuiltInParameter.ALL_MODEL_MARK: return "Mark";

                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD: return "Apparent Load";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PARAM: return "Apparent Current";

                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEC: return "Apparent Load Phase C";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEB: return "Apparent Load Phase B";
                case BuiltInParameter.RBS_ELEC_APPARENT_LOAD_PHASEA: return "Apparent Load Phase A";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEC_PARAM: return "Apparent Current Phase C";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEB_PARAM: return "Apparent Current Phase B";
                case BuiltInParameter.RBS_ELEC_APPARENT_CURRENT_PHASEA_PARAM: return "Apparent Current Phase A";

                case BuiltInParameter.RBS_ELEC_BALANCED_LOAD: return "Balanced Load";

                case BuiltInParameter.RBS_ELEC_TRUE_LOAD: return "True Load";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEC: return "True Load Phase C";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEB: return "True Load Phase B";
                case BuiltInParameter.RBS_ELEC_TRUE_LOAD_PHASEA: return "True Load Phase A";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PARAM: return "True Current";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEC_PARAM: return "True Current Phase C";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEB_PARAM: return "True Current Phase B";
                case BuiltInParameter.RBS_ELEC_TRUE_CURRENT_PHASEA_PARAM: return "True Current Phase A";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEC_PARAM: return "Current Phase C";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEB_PARAM: return "Current Phase B";
                case BuiltInParameter.RBS_ELEC_PANEL_CURRENT_PHASEA_PARAM: return "Current Phase A";

                case BuiltInParameter.RBS_ELEC_POWER_FACTOR: return "Power Factor";
                case BuiltInParameter.RBS_ELEC_POWER_FACTOR_STATE: return "Power Factor State";

                case BuiltInParameter.RBS_ELEC_PANEL_NAME: return "Panel Name";
                case BuiltInParameter.RBS_ELEC_PANEL_LOCATION_PARAM: return "Location";
                case BuiltInParameter.RBS_ELEC_MAINS: return "Mains";
                case BuiltInParameter.RBS_ELEC_NUMBER_OF_ELEMENTS_PARAM: return "Number of Elements";
                case BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM: return "Distribution System";
                case BuiltInParameter.RBS_ELEC_MOUNTING: return "Mounting";
                case BuiltInParameter.RBS_ELEC_PANEL_FRAME_PARAM: return "Frame";
                case BuiltInParameter.RBS_ELEC_ENCLOSURE: return "Enclosure";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX: return "Circuit Prefix";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR: return "Circuit Prefix Separator";
                case BuiltInParameter.RBS_ELEC_CIRCUIT_NAMING: return "Circuit Naming";
                case BuiltInParameter.RBS_ELEC_PANEL_SUBFEED_LUGS_PARAM: return "SubFeed Lugs";
                case BuiltInParameter.RBS_ELEC_PANEL_SUPPLY_FROM_PARAM: return "Supply From";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_DEMAND_CURRENT_PARAM: return "Total Estimated Demand Current";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_CONNECTED_CURRENT_PARAM: return "Total Connected Current";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTALESTLOAD_PARAM: return "Total Estimated Demand";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTALLOAD_PARAM: return "Total Connected";
                case BuiltInParameter.RBS_ELEC_PANEL_TOTAL_DEMAND_FACTOR_PARAM: return "Total Demand Factor";
                case BuiltInParameter.RBS_ELEC_MAX_POLE_BREAKERS: return "Max Number of Single Pole Breakers";
                case BuiltInParameter.RBS_ELEC_PANEL_SCHEDULE_FOOTER_NOTES_PARAM: return "Schedule Footer Notes";
                case BuiltInParameter.RBS_ELEC_PANEL_SCHEDULE_HEADER_NOTES_PARAM: return "Schedule Header Notes";
                case BuiltInParameter.RBS_ELEC_PANEL_SCHEDULE_CIRCUIT_NOTES_PARAM: return "Schedule Circuit Notes";
                case BuiltInParameter.RBS_ELEC_SHORT_CIRCUIT_RATING: return "Short Circuit Rating";
                case BuiltInParameter.RBS_ELEC_PANEL_MCB_RATING_PARAM: return "MCB Rating";
                case BuiltInParameter.RBS_ELEC_MODIFICATIONS: return "Modifications";
                case BuiltInParameter.RBS_ELECTRICAL_DATA: return "Electrical Data";

                case BuiltInParameter.PHASE_CREATED: return "Phase Created";
                case BuiltInParameter.FAMILY_LEVEL_PARAM: return "Level";
                case BuiltInParameter.INSTANCE_FREE_HOST_PARAM: return "Host";
                case BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM: return "Offset from Host";
                case BuiltInParameter.INSTANCE_ELEVATION_PARAM: return "Elevation from Level";

                case BuiltInParameter.INVALID:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same walk as the ElectricalSystem overload but without the catch, so an exception from
        /// the Elements set reaches the caller.
        /// </summary>
        public static List<FamilyInstance> GetElectricalElements(this MEPSystem mepSystem)
        {
            var elements = new List<FamilyInstance>();
            if (mepSystem.Elements != null)
            {
                var iterator = mepSystem.Elements.ForwardIterator();
                iterator.Reset();
                while (iterator.MoveNext())
                {
                    var element = iterator.Current as FamilyInstance;
                    if (element != null)
                    {
                        elements.Add(element);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// For a family instance, returns the electrical systems of its MEPModel as a list, or null
        /// when the instance has no MEPModel. Any other element gives an empty list, so callers
        /// must handle both null and empty results.
        /// </summary>
        public static IList<ElectricalSystem> GetElectricalSystem(this Element element)
        {
            var family = element as FamilyInstance;
            if (family != null)
            {
                return family.MEPModel?.GetElectricalSystems().ToList();
            }

            return new List<ElectricalSystem>();
        }

        /// <summary>
        /// Same shape as GetElectricalSystem for an element, but asks the MEPModel for its assigned
        /// systems, and also yields null when that call returns null.
        /// </summary>
        public static IList<ElectricalSystem> GetAssignedElectricalSystems(this Element element)
        {
            var family = element as FamilyInstance;
            if (family != null)
            {
                return family.MEPModel?.GetAssignedElectricalSystems()?.ToList();
            }

            return new List<ElectricalSystem>();
        }

        /// <summary>
        /// Exposes the PhaseLabel property in extension-method form.
        /// </summary>
        public static string PhaseLabel(this ElectricalSystem electricalSystem)
        {
            return electricalSystem.PhaseLabel;
        }
    }
}

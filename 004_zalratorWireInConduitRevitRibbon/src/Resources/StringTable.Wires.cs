namespace Resources
{
    /// <summary>
    /// The named texts of the wire cache: the names of the circuit's built-in parameters (as the parameter lookup
    /// keys them), the marks of a dummy system, the breaks of a wire size ("2x10", "1/0") and the failure log
    /// </summary>
    internal partial class StringTable
    {
        public static string systemDummyStart() => "<";
        public static string systemDummyEnd() => ">";
        public static string electricalBreak55() => "x";
        public static string electricalBreakPhysical() => "/";

        public static string parameterRBS_ELEC_NUMBER_OF_CONDUCTORS_PARAM() => "Number of Conductors";
        public static string parameterRBS_ELEC_INDEPENDENT_NUMBER_OF_CONDUCTORS() => "Independent Number of Conductors";
        public static string parameterRBS_ELEC_NEUTRAL_WIRE_NUMBER() => "Number of Neutral Conductors";
        public static string parameterRBS_ELEC_NUMBER_OF_POLES() => "Number of Poles";
        public static string parameterRBS_ELEC_GROUND_WIRE_NUMBER() => "Number of Ground Conductors";
        public static string parameterRBS_ELEC_NUMBER_OF_PHASES() => "Number of Phases";
        public static string parameterRBS_ELEC_SIZING_INSULATION() => "Insulation";
        public static string parameterRBS_ELEC_SIZING_MAX_FEEDER_RATING() => "Max Feeder Rating";
        public static string parameterRBS_ELEC_SIZING_NOMINAL_CONDUCTOR_SIZES() => "Nominal Conductor Sizes";
        public static string parameterRBS_ELEC_SIZING_WIRE_MATERIAL() => "Wire Material";
        public static string parameterRBS_ELEC_SIZING_WIRE_TEMP_RATING_CALCULATED() => "Calculated Temperature Rating";
        public static string parameterRBS_ELEC_WIRE_SIZES() => "Wire Size";
        public static string parameterRBS_ELEC_SELECTED_CONDUCTOR_SIZE_PARAM() => "Selected Conductor Size";
        public static string parameterRBS_ELEC_SIZING_WIRE_TEMP_RATING() => "Temperature Rating";
        public static string parameterRBS_ELEC_WIRE_OEL_SERVICE_VOLTS() => "Service Voltage";
        public static string parameterRBS_ELEC_WIRE_NUMBER_OF_SETS_PARAM() => "Number of Sets";
        public static string parameterRBS_ELEC_VOLTAGE_DROP_PERCENT() => "Voltage Drop (%)";
        public static string parameterRBS_ELEC_WIRE_PARALLEL_CONDUCTOR_WIDTH() => "Parallel Conductor Width";
        public static string parameterRBS_ELEC_SIZING_ACTUAL_AMPACITY_OF_WIRE() => "Ampacity of Wire";
        public static string parameterRBS_ELEC_SIZING_ACTUAL_VOLTAGE_DROP() => "Actual Voltage Drop";
        public static string parameterRBS_ELEC_SIZING_SELECTED_TERMINAL_TEMP_RATING() => "Terminal Temperature Rating";
        public static string parameterRBS_ELEC_VOLTAGE_DROP() => "Voltage Drop";
        public static string parameterRBS_ELEC_WIRE_TYPE_PARAM() => "Wire Type";
        public static string parameterRBS_ELEC_WIRE_TYPE_PARAM_UNIT_LENGTH() => "Wire Type Unit Length";
        public static string parameterRBS_CTC_GROUND_CONTINUITY() => "Ground Continuity";
        public static string parameterRBS_CTC_NEUTRAL_SIZING_TO_COMPUTE() => "Neutral Sizing";

        public static string StringAt887() => "Failures: ";
        public static string StringAt888() => "  ";
        public static string StringAt889() => ": ";
        public static string StringAt890() => "Wire";
    }
}

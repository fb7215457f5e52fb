namespace Resources
{
    // Texts of CircuitSettingCommand's worker SpeedCircuitCommand (no file held these entries; the values are those of
    // the twin 020/025 CircuitSettingController)
    internal partial class StringTable
    {
        public static string StringAt880() => "Update Shared Parameters";
        public static string StringAt881() => "Circuit Setting ";
    }
}

namespace Resources
{
    // Texts of DataSettingCommand's worker CreateWiresCommand and of UnitSettings (no file held these entries; the
    // values are those of the twin 020 DataSettingController)
    internal partial class StringTable
    {
        public static string StringAt868() => "Create Data Wires Error ";
        public static string StringAt869() => "Data Setting ";
        public static string SetUnits() => "Set Units";
    }
}

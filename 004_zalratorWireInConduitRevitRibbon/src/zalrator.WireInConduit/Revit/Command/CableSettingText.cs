namespace zalrator.WireInConduit.Revit.Command
{
    /// <summary>
    /// The texts of CableSettingCommand (its transaction names, title and log), as 021's copy spells them
    /// </summary>
    internal static class Text
    {
        public const string FAILED_TIIMEOUT_ERROR = "Create Data Wires Error ";
        public const string CABLE_TYPE_SETTING = "Cable Setting";
        public const string WireInConduitTitle = "Cable Setting - WireInConduit ";
        public const string WIRE_TYPE_PARAMETER = "Create Shared CableType";
        public const string DUPLICATE_CABLE_TYPE = "Duplicate Cable Type";
        public const string DELETE_CABLE_TYPE = "Delete Cable Type";
        public const string NEW_CABLE_TYPE = "New Cable Type";
        public const string NEW_CABLE_TYPE_AND_SIZE = "New Cable Types and Conductor Sizes";
        public const string RENAME_ACTION = "Rename";
        public const string DIAMETER_CONDUCTOR = "Conductor Diameter";
        public const string DESCRIPTION_SET = "Description";
        public const string TAG_MATERIAL_SET = "Wiring Annotation Abbreviation";
        public const string SHARE_GROUND_CONDUCTOR_SET = "Shared Ground Conductor";
        public const string GROUND_LIGHTING_DEVICES_SET = "Ground Lighting Devices";
        public const string GROUND_LIGHTING_FIXTURES_SET = "Ground Lighting Fixtures";
        public const string GROUND_ELECTRICAL_FIXTURES_SET = "Ground Electrical Fixtures";
        public const string GROUND_ELECTRICAL_EQUIPMENT_SET = "Ground Electrical Equipment";
        public const string CONDUCTOR_MATERIAL_SET = "Conductor Material";
        public const string TEMPERATURE_RATING_SET = "Temperature Rating";
        public const string INSULATION_MATERIAL_SET = "Insulation Material";
        public const string CORE_TYPE_SET = "Core Type";
    }
}

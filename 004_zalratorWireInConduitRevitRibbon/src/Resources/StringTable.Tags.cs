namespace Resources
{
    // Texts of the wire tags (WireTagCommand, TagCollector, ParameterInitializer): 020's DataInConduit and 021's
    // GlobalSettingConfig spell them out
    internal partial class StringTable
    {
        public static string fF() => "x";
        public static string dK() => "Global Parameter";
        public static string dk() => "Global Parameters";
        public static string dL() => "Create WireLength Parameter";
        public static string dl() => "Create WireTag Parameter";
        public static string dM() => "Create WireData Parameter";
        public static string StringAt858() => "Update Wires in View";
        public static string StringAt859() => "Update Wires";
        public static string StringAt860() => "Wire - ";
        public static string StringAt861() => " Tags Deleted!";
        public static string StringAt862() => "Modify Tag";
        public static string StringAt863() => "CreateTag";
        public static string StringAt864() => "WireTagCommand.cs";
        public static string StringAt865() => "Delete Tag";
        public static string StringAt866() => "LineColor WireInConduit";
        public static string StringAt892() => "Move Tag";
    }
}

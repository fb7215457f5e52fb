namespace Resources
{
    // Names and GUIDs of AppWireUpdater's updaters (no file held these entries)
    internal partial class StringTable
    {
        public static string StringAt792() => "Wire Parameter Updater";
        public static string StringAt793() => "5B0E7A3C-2D41-4F6E-9A8B-1C3D5E7F9A21";
        public static string StringAt794() => "Equipment Parameter Updater";
        public static string StringAt795() => "5B0E7A3C-2D41-4F6E-9A8B-1C3D5E7F9A22";
    }
}

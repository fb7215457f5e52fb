namespace Resources
{
    // Title of ElectricalHideController's grid (020 and 025 spell it out)
    internal partial class StringTable
    {
        public static string EZ() => "ElectricalSystem View Hide/Unhide";
    }
}

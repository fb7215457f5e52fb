namespace zalrator.WireInConduit.Revit
{
    // The window texts of the ribbon App (023 A/zalrator.WireInConduit.Revit/App.cs, not joined yet), which
    // WireComboBoxColorView shows.
    public partial class App
    {
        /// <summary>
        /// TextResource
        /// </summary>
        public static class TextResource
        {
            public static string WiresColorTitle => "Wires Color";
        }
    }
}

namespace Resources
{
    // Texts of RoutesSuperWiresShowCommand (the literals of its twin in 020)
    internal partial class StringTable
    {
        public static string FD() => "SuperWires";
        public static string Fc() => "Green";
        public static string FC() => "Red";
        public static string StringAt885() => "Update: ";
    }
}

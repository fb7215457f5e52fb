namespace Resources
{
    // Texts of the route-colour window's model WireComboBoxColorViewModel (no twin holds them)
    internal partial class StringTable
    {
        public static string StringAt893() => "ElementsSelected is null: ";
    }
}

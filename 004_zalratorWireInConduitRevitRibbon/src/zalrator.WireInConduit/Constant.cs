namespace zalrator.WireInConduit
{
    /// <summary>
    /// Constant
    /// </summary>
    internal static class Constant
    {
        public const string EmptyString = "";
        public const string Symbol = "_";
    }
}

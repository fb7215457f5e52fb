namespace zalrator.WireInConduit
{
    /// <summary>
    /// Names of the add-in's tag families
    /// </summary>
    public static class WireInUtil
    {
        public const string WireInConduit = "WireInConduit";
        public const string DataInConduit = "DataInConduit";
        public const string TagInConduit = "TagInConduit";
    }
}

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Kind of a wire in a circuit route
    /// </summary>
    public enum SuperWireType
    {
        Null,
        Hot,
        Neutral,
        Ground,
        Return,
        Command,
        Parallel,
        Data
    }
}

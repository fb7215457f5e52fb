namespace zalrator.WireInConduit
{
    /// <summary>
    /// IExternalCommandLevel: the level a command class declares through its marker interface (IExternalCommandUtil.Level)
    /// </summary>
    public enum IExternalCommandLevel
    {
        Null,
        Public,
        Hidden,
        Full,
    }

    /// <summary>
    /// IExternalCommandFull: marks a command of the full (licensed) level
    /// </summary>
    public interface IExternalCommandFull { }

    /// <summary>
    /// IExternalCommandHidden: marks a hidden command
    /// </summary>
    public interface IExternalCommandHidden { }

    /// <summary>
    /// IExternalCommandPublic: marks a public command
    /// </summary>
    public interface IExternalCommandPublic { }

    /// <summary>
    /// IExternalCommandSeparator: marks a command that is preceded by a separator
    /// </summary>
    public interface IExternalCommandSeparator { }
}

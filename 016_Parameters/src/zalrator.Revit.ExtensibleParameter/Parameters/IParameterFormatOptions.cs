namespace zalrator.Revit.ExtensibleParameter.Parameters;

/// <summary>
/// Interface for Parameter Format Options
/// </summary>
public interface IParameterFormatOptions
{
    /// <summary>
    /// Get or sets the <see cref="ForgeFormatOptions"/> instance
    /// </summary>
    ForgeFormatOptions ForgeFormatOptions { get; set; }
}

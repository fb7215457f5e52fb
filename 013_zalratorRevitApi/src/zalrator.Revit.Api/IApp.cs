namespace zalrator.Revit.Api
{
    /// <summary>
    /// Define IApp
    /// </summary>
    public interface IApp
    {
        /// <summary>
        /// Get App Name
        /// </summary>
        string App();

        /// <summary>
        /// Get App Version
        /// </summary>
        string AppVersion();
    }
}

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// MediaTypeNames
    /// </summary>
    public static class MediaTypeNames
    {
        /// <summary>
        /// application/json
        /// </summary>
        public const string JSON = "application/json";
    }
}

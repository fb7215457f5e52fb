namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// AssemblyLoadContext (.NET Framework has none): the flags of the AssemblyLoaderContext
    /// </summary>
    public static class AssemblyLoadContext
    {
        /// <summary>
        /// Write each assembly that a context loads or unloads
        /// </summary>
        public static bool DebugShow { get; set; }
    }
}

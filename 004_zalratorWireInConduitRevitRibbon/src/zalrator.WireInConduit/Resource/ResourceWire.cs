namespace zalrator.WireInConduit.Resource
{
    /// <summary>
    /// ResourceWire: the images of the wire windows, by their resource names in the add-in assembly (the images were
    /// not in the repo: an image that is not there loads as none)
    /// </summary>
    public static class ResourceWire
    {
        public static string zalrator => "Resources/zalrator.ico";
        public static string Color => "Resources/Icons/Color.ico";
        public static string ColorBW => "Resources/Icons/ColorBW.ico";
        public static string ColorTransparent => "Resources/Icons/ColorTransparent.ico";
        public static string Configuration => "Resources/Icons/Configuration.ico";
        public static string ConfigurationTransparent => "Resources/Icons/ConfigurationTransparent.ico";
        public static string WireTransparent => "Resources/Icons/WireTransparent.ico";
    }
}

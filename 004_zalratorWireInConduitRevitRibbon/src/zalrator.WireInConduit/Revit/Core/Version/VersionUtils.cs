using CircuitParameterHelpers;

namespace zalrator.WireInConduit.Revit.Core.Version
{
    /// <summary>
    /// The version of this build, and whether it may still run: a version expires when the licence server no longer
    /// accepts it (the server answers an expired version with its expired code; no answer accepts nothing)
    /// </summary>
    public static class VersionUtils
    {
        public static string GetVersion()
        {
            return LicenseChecker.GetVersion();
        }

        public static bool IsExpired()
        {
            var apiController = LicenseChecker.GetApiController();
            if (apiController.IsValid())
                return false;
            return !apiController.Check();
        }
    }
}

namespace CableTrayConduit.Resources
{
    /// <summary>
    /// The texts of the Connect Tee module.
    /// </summary>
    internal static class AppStrings
    {
        /// <summary>{0}: the cable tray's id, {1}: the conduit's id.</summary>
        public static string TeeMoveFailedFormat() => "The tee of the cable tray {0} and the conduit {1} could not be placed.";

        /// <summary>{0}: the exception.</summary>
        public static string ErrorFormat() => "EasyConduit Connect Tee error: {0}";

        public static string TransactionName() => "Connect Tee Conduit";
    }
}

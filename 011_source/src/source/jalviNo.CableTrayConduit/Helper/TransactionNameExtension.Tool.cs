namespace CableTrayConduit
{
    internal static partial class TransactionNameExtensions
    {
        /// <summary>The tool's name, appended to the names of its transactions.</summary>
        internal const string ToolName = " - EasyConduit";

        /// <summary>A name that holds it already has the tool's name.</summary>
        internal const string ToolPrefix = "EasyConduit";
    }

    internal partial class TempResourceExtractor
    {
        /// <summary>The folder under %TEMP% that the resources are extracted to.</summary>
        internal const string TempFolderName = "EasyConduit.CableTrayConduit";

        /// <summary>This extraction's own folder.</summary>
        internal string Folder => path;
    }
}

using Strings;
using System;
using System.Text.RegularExpressions;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// SemanticVersion: Major.Minor.Patch with an optional pre-release label (build metadata is dropped)
    /// </summary>
    public class SemanticVersion
    {
        private static readonly Regex regex = new Regex(@"^v?(\d+)\.(\d+)(?:\.(\d+))?(?:\.\d+)?(?:-([0-9A-Za-z\-\.]+))?(?:\+[0-9A-Za-z\-\.]*)?$");

        /// <summary>
        /// SemanticVersion
        /// </summary>
        public SemanticVersion(string version)
        {
            var match = regex.Match(version?.Trim() ?? string.Empty);
            if (!match.Success)
                throw new FormatException(LazyStringTable.GetString27());

            Major = int.Parse(match.Groups[1].Value);
            Minor = int.Parse(match.Groups[2].Value);
            Patch = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0;
            PreRelease = match.Groups[4].Success ? match.Groups[4].Value : string.Empty;
        }

        /// <summary>
        /// Major
        /// </summary>
        public int Major { get; }

        /// <summary>
        /// Minor
        /// </summary>
        public int Minor { get; }

        /// <summary>
        /// Patch
        /// </summary>
        public int Patch { get; }

        /// <summary>
        /// PreRelease label, empty for a release
        /// </summary>
        public string PreRelease { get; }

        /// <summary>
        /// TryParse
        /// </summary>
        public static bool TryParse(string version, out SemanticVersion semanticVersion)
        {
            try
            {
                semanticVersion = new SemanticVersion(version);
                return true;
            }
            catch (FormatException)
            {
                semanticVersion = null;
                return false;
            }
        }

        /// <summary>
        /// "1.2.3" or "1.2.3-beta"
        /// </summary>
        public override string ToString()
        {
            var version = $"{Major}.{Minor}.{Patch}";
            if (PreRelease != string.Empty)
                version += LazyStringTable.GetString29() + PreRelease;
            return version;
        }
    }
}

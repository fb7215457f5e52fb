using System.IO;
using System.Text.RegularExpressions;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// AppendTargetFrameworkUtils: 'bin/Debug/net48/App.dll' when the project appends the target framework to the output path
    /// </summary>
    public static class AppendTargetFrameworkUtils
    {
        private const string TARGET_FRAMEWORK_PATTERN = @"^net(standard|coreapp)?\d+(\.\d+)*(-[a-z]+[\d\.]*)?$";

        /// <summary>
        /// The same file in the output path without the target framework folder, or null
        /// </summary>
        public static string RemoveToOutputPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var folder = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(folder)) return null;
            if (!Regex.IsMatch(Path.GetFileName(folder), TARGET_FRAMEWORK_PATTERN, RegexOptions.IgnoreCase)) return null;
            var outputPath = Path.Combine(Path.GetDirectoryName(folder), Path.GetFileName(path));
            return File.Exists(outputPath) ? outputPath : null;
        }
    }
}

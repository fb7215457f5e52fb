using Autodesk.Revit.DB;
using zalrator.Revit.Api.Services;
using System;
using System.IO;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// IFileService Revit Extension
    /// </summary>
    public static class IFileServiceRevitExtension
    {
        /// <summary>
        /// Gets the latest version model file path.
        /// </summary>
        /// <param name="fileService">The file service.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string GetRevitFilePath(this IFileService fileService, string name)
        {
            var filePath = fileService.GetFilePath(name);
            // A null path from the service passes through unchanged.
            if (filePath == null) return null;

            var extension = Path.GetExtension(filePath);

            // Only check version for file
            if (!string.Equals(extension, ".rfa", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(extension, ".rvt", StringComparison.OrdinalIgnoreCase))
            {
                return filePath;
            }

            // Revit Simplified Version
            var revitVersion = typeof(BasicFileInfo).Assembly.GetName().Version.Major + 2000;

            var directory = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            // Searches the folder and all subfolders for files with the same name.
            var files = Directory.GetFiles(directory, fileName, SearchOption.AllDirectories);
            foreach (var path in files)
            {
                try
                {
                    // Files that cannot be read or whose Format is not numeric are skipped. Every
                    // file not newer than the running version replaces filePath, so the last
                    // qualifying file in enumeration order wins. If none qualify, the original
                    // path is returned.
                    var basicFileInfo = BasicFileInfo.Extract(path);
                    if (int.TryParse(basicFileInfo.Format, out var currentVersion))
                    {
                        if (currentVersion <= revitVersion)
                        {
                            // Only set if is not exceed from current Revit
                            filePath = path;
                        }
                    }
                }
                catch { }
            }
            return filePath;
        }
    }
}

/*
 * Copies embedded resources of this assembly into files under a folder in the system temp
 * directory and deletes that folder on Dispose. Each instance gets its own GUID-named subfolder
 * beneath a shared base folder, so separate extractors do not overwrite each other's files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;

namespace CableTrayConduit
{
    internal partial class TempResourceExtractor : IDisposable
    {
        /// <summary>
        /// Shared by all instances; CreateDirectory in the constructor creates it along with the
        /// first subfolder.
        /// </summary>
        private static readonly string basePath = Path.Combine(Path.GetTempPath(), TempFolderName);
        private string path;

        internal static string BaseTempDirectory => basePath;

        #region Constructor

        public TempResourceExtractor()
        {
            this.path = Path.Combine(BaseTempDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(path);
        }

        #endregion

        #region Copy

        public string ExtractResource(string resource, string resourceFilePath = null)
        {
            var assembly = typeof(TempResourceExtractor).Assembly;

            string[] nameList = assembly.GetManifestResourceNames();
            // A manifest name that ends with the request is preferred; otherwise the first name
            // containing it is used, both checks case-insensitive.
            var resourceName = nameList.FirstOrDefault(e => e.EndsWith(resource, StringComparison.OrdinalIgnoreCase));
            resourceName = resourceName ?? nameList.FirstOrDefault(e => e.IndexOf(resource, StringComparison.OrdinalIgnoreCase) != -1);

            if (resourceName == null)
                throw new FileNotFoundException("Resource: " + resource + " not found.");

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new FileNotFoundException("Stream: " + resource + " not found.");

                // The output file is named by resourceFilePath when one is given, otherwise by the
                // full manifest name; FileMode.Create overwrites an existing file.
                if (!string.IsNullOrEmpty(resourceFilePath))
                    resourceName = resourceFilePath;

                var path = Path.Combine(this.path, resourceName);

                using (var destination = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(destination);
                }
                return path;
            }

        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            if (Directory.Exists(this.path))
            {
                Directory.Delete(this.path, true);
            }
            // The base folder is removed only when no subfolders remain, so it stays while other
            // extractors still hold folders; files lying directly in it are deleted with it.
            if (Directory.Exists(BaseTempDirectory) && Directory.GetDirectories(BaseTempDirectory).Length == 0)
            {
                Directory.Delete(BaseTempDirectory, true);
            }

        }

        #endregion
    }
}

/*
 * Finds an embedded resource of this assembly by file name and gives the caller a temporary file
 * that holds it. LoadResource resolves the manifest name through FindResourceName, extracts the
 * resource with TempResourceExtractor under resourceFilePath, calls oncomplete with that path, and
 * then disposes the extractor, so the file exists only while the callback runs. The prefix
 * defaults to "Resources." when it is null or empty, and a name that matches nothing raises
 * FileNotFoundException.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Windows;
using System.Reflection;

namespace CableTrayConduit
{
    internal class EmbeddedResourceLoader
    {
        #region private

        private const string PREFIX_RESOURCES = "Resources.";

        #endregion

        #region Read

        public void LoadResource(string resourceFileName, Action<string> oncomplete)
        {
            LoadResource(resourceFileName, resourceFileName, oncomplete);
        }

        public void LoadResource(string resourceFileName, string resourceFilePath, Action<string> oncomplete)
        {
            LoadResource(resourceFileName, resourceFilePath, null, oncomplete);
        }

        public void LoadResource(string resourceFileName, string resourceFilePath, string resourcePrefix, Action<string> oncomplete)
        {
            if (string.IsNullOrEmpty(resourcePrefix)) resourcePrefix = PREFIX_RESOURCES;

            var resource = FindResourceName(resourceFileName, resourcePrefix);

            // Thrown before any temporary folder is created.
            if (resource == null) throw new FileNotFoundException("File: " + resourceFileName + " Prefix: " + resourcePrefix + " not found."); ;

            using (var copyFiles = new TempResourceExtractor())
            {
                var path = copyFiles.ExtractResource(resource, resourceFilePath);

                // Without a callback the file is still extracted, then deleted when the extractor
                // is disposed.
                if (oncomplete == null) return;

                oncomplete(path);
            }
        }

        internal string FindResourceName(string resourceFileName, string resourcePrefix = PREFIX_RESOURCES)
        {
            var extensionFile = Path.GetExtension(resourceFileName);
            var nameFile = Path.GetFileNameWithoutExtension(resourceFileName);

            var resourceNames = GetResourceNames(resourcePrefix);

            foreach (var resourceName in resourceNames)
            {
                // Extensions are compared case-sensitively, and only when the request has one; the
                // name part is then a case-insensitive substring test, so the first manifest name
                // in order wins, "Tray.rfa" also matches a resource stripped to "CableTray.rfa",
                // and an empty name part matches any resource with the right extension.
                if (!string.IsNullOrEmpty(extensionFile) && extensionFile != Path.GetExtension(resourceName))
                    continue;

                var pathResourceName = StripResourcePrefix(resourceName, resourcePrefix);

                if (pathResourceName?.IndexOf(nameFile, StringComparison.OrdinalIgnoreCase) != -1)
                    return resourceName;
            }

            return default;
        }

        internal string[] GetResourceNames(string resourcePrefix = PREFIX_RESOURCES)
        {
            Assembly assembly = typeof(EmbeddedResourceLoader).Assembly;

            var resourceList = assembly.GetManifestResourceNames();

            return resourceList
                .Where(resource => StripResourcePrefix(resource, resourcePrefix) != null)
                .ToArray();
        }

        /// <summary>
        /// Cuts everything up to and including the first case-insensitive occurrence of the prefix,
        /// then trims dots and underscores from both ends: "CableTrayConduit.Resources.Tray.rfa"
        /// becomes "Tray.rfa". A null input or a missing prefix gives null, which GetResourceNames
        /// uses to drop names outside the prefix.
        /// </summary>
        internal string StripResourcePrefix(string resource, string resourcePrefix = PREFIX_RESOURCES)
        {
            if (resource == null) return default;

            var indexResource = resource.IndexOf(resourcePrefix, StringComparison.OrdinalIgnoreCase);
            if (indexResource == -1) return default;
            return resource.Substring(indexResource + resourcePrefix.Length).Trim('.', '_');
        }

        #endregion

    }
}

using Strings;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// VersionService: after an update, deletes the older versioned copies of the app (files and folders named
    /// App.Version beside the app's assembly).
    /// </summary>
    public class VersionService
    {
        private readonly Assembly assembly;

        /// <summary>
        /// VersionService
        /// </summary>
        public VersionService(Assembly assembly)
        {
            this.assembly = assembly;
        }

        /// <summary>
        /// Delete the files and folders of older versions of the app
        /// </summary>
        public void DeleteFolders()
        {
            try
            {
                var directory = Path.GetDirectoryName(assembly.Location);
                var app = assembly.GetApp() + LazyStringTable.GetString3();
                var current = new Version(assembly.GetVersion());

                var entries = Directory.GetDirectories(directory).Select(d => (path: d, name: Path.GetFileName(d)))
                    .Concat(Directory.GetFiles(directory).Select(f => (path: f, name: Path.GetFileNameWithoutExtension(f))));

                foreach (var (path, name) in entries)
                {
                    if (!name.StartsWith(app, StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    if (!TryVersion(name.Substring(app.Length), out var version) || version >= current)
                        continue;

                    Debug.WriteLine(LazyStringTable.GetString30() + path);
                    DeleteFilesAndFolder(path);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(LazyStringTable.GetString30() + e.Message);
            }
        }

        private static bool TryVersion(string text, out Version version)
        {
            var value = text.Split(LazyStringTable.GetString29()[0])[0];
            if (!value.Contains(LazyStringTable.GetString3()))
                value += LazyStringTable.GetString28();

            Debug.WriteLine(LazyStringTable.GetString31() + value);
            if (!Version.TryParse(value, out version))
                return false;

            version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
            return true;
        }

        private static void DeleteFilesAndFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
            }
            catch (Exception e)
            {
                Debug.WriteLine(LazyStringTable.GetString32() + e.Message);
            }
        }
    }
}

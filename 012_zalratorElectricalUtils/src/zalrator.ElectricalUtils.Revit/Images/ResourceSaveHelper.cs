using System;
using System.IO;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Images
{
    public static class ResourceSaveHelper
    {
        /// <summary>
        /// Writes the embedded resource to a file in the temporary folder and returns the file's path.
        /// </summary>
        public static string Save(string resource)
        {
            var assembly = typeof(ResourceSaveHelper).Assembly;
            var embedded = "." + resource.Replace('/', '.');
            var name = assembly.GetManifestResourceNames().FirstOrDefault(e => e.EndsWith(embedded, StringComparison.OrdinalIgnoreCase));
            if (name is null)
                throw new FileNotFoundException($"Resource '{resource}' not found.", resource);

            var path = Path.Combine(Path.GetTempPath(), assembly.GetName().Name, resource);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = assembly.GetManifestResourceStream(name))
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            return path;
        }
    }
}

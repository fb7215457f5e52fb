using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Images from resources: a file beside the assembly, an embedded resource, a WPF resource
    /// ("/Assembly;component/path" or a pack uri) or a web address.
    /// </summary>
    public static class BitmapExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource GetBitmapSource(this string resource)
        {
            return GetBitmapSource(resource, Assembly.GetCallingAssembly());
        }

        static BitmapSource GetBitmapSource(string resource, Assembly assembly)
        {
            if (Uri.TryCreate(resource, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return new BitmapImage(uri);
            var stream = GetResourceStream(resource, assembly);
            return stream is null ? null : GetBitmapSource(stream);
        }

        internal static BitmapSource GetBitmapSource(Stream stream)
        {
            using (stream)
            {
                var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                return decoder.Frames[0];
            }
        }

        /// <summary>
        /// The stream of the resource, or null when it is not there.
        /// </summary>
        internal static Stream GetResourceStream(string resource, Assembly assembly)
        {
            const string pack = "pack://application:,,,";
            const string component = ";component/";
            resource = resource.Replace('\\', '/');
            if (resource.StartsWith(pack, StringComparison.OrdinalIgnoreCase))
                resource = resource.Substring(pack.Length);
            var index = resource.IndexOf(component, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                var assemblyName = resource.Substring(0, index).TrimStart('/');
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(e => e.GetName().Name == assemblyName);
                resource = resource.Substring(index + component.Length);
                if (assembly is null) return null;
            }
            resource = resource.TrimStart('/');

            if (!string.IsNullOrEmpty(assembly.Location))
            {
                var file = Path.Combine(Path.GetDirectoryName(assembly.Location), resource);
                if (File.Exists(file)) return File.OpenRead(file);
            }

            var embedded = "." + resource.Replace('/', '.');
            var manifestName = assembly.GetManifestResourceNames().FirstOrDefault(e => e.EndsWith(embedded, StringComparison.OrdinalIgnoreCase));
            if (manifestName != null) return assembly.GetManifestResourceStream(manifestName);

            using (var resources = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            {
                if (resources is null) return null;
                using (var reader = new ResourceReader(resources))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        if (!string.Equals(Uri.UnescapeDataString((string)entry.Key), resource, StringComparison.OrdinalIgnoreCase)) continue;
                        if (!(entry.Value is Stream value)) return null;
                        var copy = new MemoryStream();
                        value.CopyTo(copy);
                        copy.Position = 0;
                        return copy;
                    }
                }
            }
            return null;
        }
    }
}

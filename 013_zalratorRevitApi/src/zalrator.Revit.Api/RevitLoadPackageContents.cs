/*
 * Downloads a bundle into a random folder under a temp working directory. It then finds the first
 * file matching a pattern from the string table and passes it to LoadPackageContents through
 * appRevit. Constructing the class deletes the working directory and everything in it.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.Api.Services;
using Strings;
using System;
using System.IO;
using System.Linq;

namespace zalrator.Revit.Api.Revit
{
    /// <summary>
    /// Download and Load Package Contents
    /// </summary>
    public class RevitLoadPackageContents
    {
        private const string PackageContents = "PackageContents.xml";
        private const string Bundle = "zalrator.bundle";
        private IAppRevit appRevit;
        /// <summary>
        /// RevitLoadPackageContents
        /// </summary>
        /// <param name="appRevit"></param>
        public RevitLoadPackageContents(IAppRevit appRevit)
        {
            this.appRevit = appRevit;
            CleanWorkingDirectory();
        }
        internal static string GetWorkingDirectory()
        {
            var temp = Path.Combine(Path.GetTempPath(), LazyStringTable.GetString46());
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            return temp;
        }

        internal static void CleanWorkingDirectory()
        {
            // GetWorkingDirectory creates the folder if it is missing, so the Exists check is true
            // and the folder is then removed; delete errors are ignored.
            var temp = GetWorkingDirectory();
            if (Directory.Exists(temp))
            {
                try
                {
                    Directory.Delete(temp, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Download and Load Bundle
        /// </summary>
        public void DownloadAndLoadPackageContents(string bundleUri)
        {
            if (this.appRevit == null)
                throw new ArgumentNullException(LazyStringTable.GetString47());

            Exception exception = null;

            var uri = new Uri(bundleUri);
            var name = Path.GetFileName(uri.LocalPath);

            // If the extension equals a table string, it is dropped so the folder takes the bare
            // bundle name.
            if (Path.GetExtension(name) == LazyStringTable.GetString48())
                name = Path.GetFileNameWithoutExtension(name);

            // The random segment gives each call its own folder, so two downloads with the same
            // name do not collide; the root is recreated if it was deleted.
            var temp = Path.Combine(GetWorkingDirectory(), Path.GetRandomFileName(), name);
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }

            var bundleService = new BundleService(temp);

            bundleService.ContinueExtractFileWhenException = true;

            bundleService.DownloadFileException += (ex) => exception = ex;
            bundleService.DownloadFileCompleted += () => Debug.WriteLine(LazyStringTable.GetString80());

            // A false return from Download throws, with the URI as the message.
            if (!bundleService.Download(bundleUri))
                throw new Exception(bundleUri ?? LazyStringTable.GetString10());

            // Searches the whole download tree recursively and takes the first match.
            var filename = Directory.GetFiles(temp, LazyStringTable.GetString33(), SearchOption.AllDirectories).FirstOrDefault();
            if (filename == null)
                throw new FileNotFoundException(LazyStringTable.GetString49());

            // The load runs as a callback that receives a UIApplication, capturing the found path.
            this.appRevit.InvokeRevit(uiapp =>
            {
                Debug.WriteLine(LazyStringTable.GetString81() + filename);
                uiapp.LoadPackageContents(filename);
            });
        }
    }
}

using Strings;
using System;
using System.Reflection;
using zalrator.Revit.Api.Models;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;

namespace zalrator.Revit.Api.Commands
{
    /// <summary>
    /// ApiCommandDownload: "Download" a .bundle zip over the app's bundle, "LoadPackageContents" of a downloaded bundle into Revit
    /// </summary>
    public class ApiCommandDownload : ICommandExecuter
    {
        private readonly Assembly assembly;
        private readonly IAppRevit appRevit;

        /// <summary>
        /// ApiCommandDownload
        /// </summary>
        public ApiCommandDownload(Assembly assembly, IAppRevit appRevit)
        {
            this.assembly = assembly;
            this.appRevit = appRevit;
        }

        /// <inheritdoc/>
        public bool ExecuteCommand(string command, object[] parameters, out Exception exception)
        {
            exception = null;
            var url = parameters.Length > 0 ? parameters[0]?.ToString() : null;
            switch (command)
            {
                case "Download":
                    Exception downloadException = null;
                    var bundleService = new BundleService(assembly) { ContinueExtractFileWhenException = true };
                    bundleService.DownloadFileCompleted += () => Debug.WriteLine(LazyStringTable.GetString76() + url);
                    bundleService.DownloadExtractFileChanged += (file) => Debug.WriteLine(LazyStringTable.GetString77() + file);
                    bundleService.DownloadFileException += (e) => downloadException = e;
                    Debug.WriteLine(LazyStringTable.GetString79() + url);
                    if (bundleService.Download(url))
                        new VersionService(assembly).DeleteFolders();
                    exception = downloadException;
                    return exception == null;
                case "LoadPackageContents":
                    try
                    {
                        new RevitLoadPackageContents(appRevit).DownloadAndLoadPackageContents(url);
                        return true;
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        return false;
                    }
            }
            return false;
        }
    }
}

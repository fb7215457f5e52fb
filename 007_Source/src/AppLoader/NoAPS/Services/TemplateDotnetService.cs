using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    public class TemplateDotnetService
    {
        static string TEMPLATE_DOTNET => "zalrator.Revit.Templates";
        static string TOOLS_INSTALL_PATTERN => @"tools/install.cmd";
        static string TOOLS_UNINSTALL_PATTERN => @"tools/uninstall.cmd";

        readonly DotnetSdkService dotnetSdkService = new DotnetSdkService();
        readonly NugetPackageMetadataService nugetPackageMetadataService = new NugetPackageMetadataService();

        public static System.Threading.Tasks.Task InstallTemplateDotnet()
        {
            Task task = Task.Run(async () => {
                await Task.Delay(0);

                var templateDotnetService = new TemplateDotnetService();
                if (!templateDotnetService.Check())
                {
                    templateDotnetService.Install();
                }
                else if(templateDotnetService.CheckLocalAndLast())
                {
                    templateDotnetService.Install();
                }
            });
            return task;
        }

        public string Install(bool forceToInstall = false)
        {
            var result = dotnetSdkService.Install(TEMPLATE_DOTNET);
            Check(forceToInstall, false);
            return result;
        }

        public string Uninstall(bool forceToUninstall = false)
        {
            Check(false, forceToUninstall);
            return dotnetSdkService.Uninstall(TEMPLATE_DOTNET);
        }

        private string GetPackageTemplateFolder()
        {
            var user = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return Path.Combine(user, ".templateengine", "packages");
        }
        private string GetPackageTemplateFile(string templateDotnet)
        {
            var packageFolder = GetPackageTemplateFolder();
            if (Directory.Exists(packageFolder))
            {
                return Directory.EnumerateFiles(packageFolder, $"{templateDotnet}*").LastOrDefault();
            }
            return null;
        }

        /// <summary>
        /// CheckLocalAndLast
        /// </summary>
        public bool CheckLocalAndLast()
        {
            var version1 = nugetPackageMetadataService.GetUpperVersion(TEMPLATE_DOTNET);
            var version2 = GetPackageInstalledVersion();
            try
            {
                return new Version(version1) > new Version(version2);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// GetPackageInstalledVersion
        /// </summary>
        public string GetPackageInstalledVersion()
        {
            var packageFile = GetPackageTemplateFile(TEMPLATE_DOTNET);
            if(packageFile != null)
                return Path.GetFileNameWithoutExtension(packageFile).Replace(TEMPLATE_DOTNET, "").Trim('.');
            return null;
        }

        /// <summary>
        /// Check Or Force Install or Force Uninstall
        /// </summary>
        /// <param name="forceToInstall"></param>
        /// <param name="forceToUninstall"></param>
        public bool Check(bool forceToInstall = false, bool forceToUninstall = false)
        {
            var templateFile = GetPackageTemplateFile(TEMPLATE_DOTNET);
            if (templateFile != null)
            {
                if (forceToInstall)
                {
                    // install
                    TemplatePackageExtractInstall(templateFile, TemplateFolderInstall);
                }
                if (forceToUninstall)
                {
                    // uninstall
                    TemplatePackageExtractInstall(templateFile, TemplateFolderUninstall);
                }
                return true;
            }
            return false;
        }

        private void TemplatePackageExtractInstall(string template, Action<string> actionFolder)
        {
            var folder = ExtractToDirectory(template);
            actionFolder?.Invoke(folder);
            if(Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
        private static void TemplateFolderInstall(string folder)
        {
            var toolsInstall = Directory.EnumerateFiles(folder, TOOLS_INSTALL_PATTERN);
            foreach (var tool in toolsInstall)
            {
                CallInDirectory(tool);
            }
        }
        private static void TemplateFolderUninstall(string folder)
        {
            var toolsInstall = Directory.EnumerateFiles(folder, TOOLS_UNINSTALL_PATTERN);
            foreach (var tool in toolsInstall)
            {
                CallInDirectory(tool);
            }
        }
        private static string CallInDirectory(string toolCmd)
        {
            using (new CurrentDirectory(Path.GetDirectoryName(toolCmd)))
                return new CmdService().Run("call \"" + toolCmd + "\"");
        }

        private string ExtractToDirectory(string archiveFileName)
        {
            var folderName = Path.GetFileNameWithoutExtension(archiveFileName);
            var destinationDirectoryName = Path.Combine(Path.GetDirectoryName(archiveFileName), folderName);
            ExtractToDirectory(archiveFileName, destinationDirectoryName);
            return destinationDirectoryName;
        }
        private void ExtractToDirectory(string archiveFileName, string destinationDirectoryName, bool overwrite = true)
        {
            if (!overwrite)
            {
                ZipFile.ExtractToDirectory(archiveFileName, destinationDirectoryName);
                return;
            }

            using (ZipArchive archive = ZipFile.OpenRead(archiveFileName))
            {
                foreach (ZipArchiveEntry file in archive.Entries)
                {
                    string completeFileName = Path.Combine(destinationDirectoryName, file.FullName);
                    string directory = Path.GetDirectoryName(completeFileName);

                    if (!Directory.Exists(directory) && !string.IsNullOrEmpty(directory))
                        Directory.CreateDirectory(directory);

                    if (file.Name != "")
                        file.ExtractToFile(completeFileName, true);
                }
            }
        }
    }
}

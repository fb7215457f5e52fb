/*
 * Finds the enclosing .bundle folder of an assembly or a given directory and installs a zipped
 * bundle into it, from a local file or an HTTP download. Download climbs up to 8 folders to find
 * the target, copies or downloads the archive there, and extracts it. Extraction strips a leading
 * *.bundle folder from entry paths and overwrites existing files. Progress, each extracted entry
 * name, completion and errors are reported through events; for HTTP downloads these are raised on
 * a thread-pool thread. A .zip archive is deleted after extraction, whether it succeeds or not.
 */
using Newtonsoft.Json;
using zalrator.Revit.Api.Extensions;
using zalrator.Revit.Api.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// Bundle Service
    /// </summary>
    public class BundleService
    {
        /// <summary>
        /// Folder suffix that marks the bundle root; GetPath climbs at most CONST_MAX_PATH levels
        /// to find it.
        /// </summary>
        private const string CONST_BUNDLE = ".bundle";
        private const int CONST_MAX_PATH = 8;
        /// <summary>
        /// Only one of assembly and directoryPath is set, depending on which constructor ran.
        /// </summary>
        private readonly Assembly assembly;
        private readonly string directoryPath;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="directoryPath">directoryPath</param>
        public BundleService(string directoryPath)
        {
            this.directoryPath = directoryPath;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assembly">Assembly</param>
        public BundleService(Assembly assembly)
        {
            this.assembly = assembly;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public BundleService()
        {
            this.assembly = StackTraceUtils.GetCallingAssembly();
        }

        /// <summary>
        /// GetAssembly
        /// </summary>
        /// <returns>Return Assembly assembly</returns>
        internal Assembly GetAssembly()
        {
            return this.assembly;
        }

        /// <summary>
        /// Return DirectoryPath
        /// </summary>
        public string GetDirectoryPath()
        {
            var path = directoryPath;
            try
            {
                // With the directoryPath constructor the assembly is null, so this throws and the
                // catch keeps directoryPath. With an assembly, its folder replaces directoryPath.
                path = System.IO.Path.GetDirectoryName(this.GetAssembly().Location);
            }
            catch { }
            return path;
        }
        /// <summary>
        /// Download progress changed
        /// </summary>
        public event Action<int> DownloadProgressChanged;

        /// <summary>
        /// Extract file changed
        /// </summary>
        public event Action<string> DownloadExtractFileChanged;

        /// <summary>
        /// Download file completed
        /// </summary>
        public event Action DownloadFileCompleted;

        /// <summary>
        /// Download file exception
        /// </summary>
        public event Action<Exception> DownloadFileException;

        /// <summary>
        /// Continue Extract File When Exception
        /// </summary>
        public bool ContinueExtractFileWhenException { get; set; } = false;

        /// <summary>
        /// Download file from address
        /// </summary>
        /// <param name="address">File path or address of the .bundle zip</param>
        public bool Download(string address)
        {
            // Validate path and bundle address
            if (TryGetPath(out var path) && address.Contains(CONST_BUNDLE))
            {
                // An existing local path is treated as the archive: it is copied into the bundle
                // folder and extracted. A copied file that is not a .zip stays there unextracted.
                if (File.Exists(address))
                {
                    try
                    {
                        var tempZip = Path.Combine(path, Path.GetFileName(address));
                        // Overwrite is allowed, so a leftover archive of the same name is
                        // replaced.
                        File.Copy(address, tempZip, true);

                        ExtractZipFile(path, tempZip);

                        DownloadFileCompleted?.Invoke();
                    }
                    catch (Exception ex) { DownloadFileException?.Invoke(ex); return false; }
                    return true;
                }
                // Any other address is downloaded. Wait blocks the caller until download and
                // extraction finish. True is returned even on failure, because DownloadFile
                // reports errors through DownloadFileException instead of throwing.
                DownloadFile(path, address).Wait();
                return true;
            }
            // False when no .bundle folder lies within 8 levels or the address lacks '.bundle'.
            return false;
        }

        private bool TryGetPath(out string path)
        {
            path = GetPath();
            return path != null;
        }

        internal Task DownloadFile(string extractPath, string address)
        {
            // The archive is saved in the bundle folder under the last segment of the address.
            var zipFileName = Path.GetFileName(address);
            var zipPath = Path.Combine(extractPath, zipFileName);
            Debug.WriteLine($"DownloadFile to '{zipPath}'");

            SecurityProtocolUtil.Initialize();

            // Runs on a thread-pool thread, so every event raised inside reaches subscribers off
            // the calling thread.
            return Task.Run(async () =>
            {
                try
                {
                    using var httpClient = new HttpClient();
                    // The User-Agent is the simple name of the runtime type's assembly.
                    httpClient.DefaultRequestHeaders.Add("User-Agent", this.GetType().Assembly.GetName().Name);
                    using var file = await httpClient.GetAsync(address);
                    using var contentStream = await file.Content.ReadAsStreamAsync();
                    // The file stream closes at the end of this statement, before extraction opens
                    // and then deletes the zip.
                    using (var fileStream = new FileStream(zipPath, FileMode.Create))
                        await contentStream.CopyToAsync(fileStream, (progress) => { this.DownloadProgressChanged?.Invoke(progress); });
                    ExtractZipFile(extractPath, zipPath);

                    this.DownloadFileCompleted?.Invoke();
                }
                catch (Exception e) { this.DownloadFileException?.Invoke(e); }
            });
        }

        private void ExtractZipFile(string extractPath, string zipPath)
        {
            // Only a path ending exactly in lowercase .zip is extracted and deleted; anything else
            // is left untouched.
            if (Path.GetExtension(zipPath) == ".zip")
            {
                try
                {
                    ExtractToDirectoryOverWrite(zipPath, extractPath);
                    Thread.Sleep(100);
                }
                finally
                {
                    // Runs even when extraction throws, so the archive does not remain after an
                    // attempt; the exception then continues to the caller.
                    File.Delete(zipPath);
                }
            }
        }

        private string GetPath()
        {
            // The starting folder comes from GetDirectoryPath; null or empty means no search.
            var directory = GetDirectoryPath();
            var result = directory;

            if (directory == null) return null;
            if (directory == "") return null;
            int maxPath = CONST_MAX_PATH;
            string constBundle = CONST_BUNDLE;
            try
            {
                // Unlike FileService.GetBundlePath, the starting folder itself may match, and the
                // matching folder is returned directly. Reaching the root makes DirectoryName
                // null, the next FileInfo throws, and the catch returns null.
                for (int i = 0; i < maxPath; i++)
                {
                    var fileInfo = new FileInfo(result);
                    if (fileInfo.Name.EndsWith(constBundle))
                    {
                        return result;
                    }
                    result = fileInfo.DirectoryName;
                }
            }
            catch { }
            return null;
        }

        private void ExtractToDirectoryOverWrite(string archiveFileName, string destinationDirectoryName)
        {
            using var archive = ZipFile.OpenRead(archiveFileName);
            var entryPath = string.Empty;

            try
            {
                // Only the first entry decides the prefix: if its directory ends with .bundle in
                // any case, that directory is cut from every entry name.
                var entryFirst = archive.Entries.FirstOrDefault();
                if (entryFirst != null)
                {
                    var directory = Path.GetDirectoryName(entryFirst.FullName);
                    if (directory.EndsWith(CONST_BUNDLE, StringComparison.InvariantCultureIgnoreCase))
                    {
                        entryPath = directory;
                    }
                }

                // Entries are processed from last to first.
                foreach (var file in archive.Entries.Reverse())
                {
                    try
                    {
                        // Example: prefix 'App.bundle' (length 10) turns
                        // 'App.bundle/Contents/a.dll' into '/Contents/a.dll', and TrimStart leaves
                        // 'Contents/a.dll'.
                        string extractFileName = file.FullName.Substring(entryPath.Length).TrimStart('/');
                        string rootPath = Path.GetFullPath(destinationDirectoryName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        string destinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryName, extractFileName));
                        // Throws for any entry whose resolved path leaves the destination, e.g.
                        // '../x.dll'. The added separator stops a sibling such as 'dest2' from
                        // counting as inside 'dest'.
                        if (!destinationPath.Equals(rootPath, StringComparison.OrdinalIgnoreCase) && !destinationPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                            throw new IOException($"Entry '{file.FullName}' is outside the target directory.");
                        var destinationDirectory = Path.GetDirectoryName(destinationPath);

                        Debug.WriteLine(destinationPath + " |\t " + extractFileName + " |\t " + entryPath);

                        // Raised for every entry, directories included, before anything is
                        // written.
                        DownloadExtractFileChanged?.Invoke(extractFileName);

                        if (!Directory.Exists(destinationDirectory) && !string.IsNullOrEmpty(destinationDirectory))
                        {
                            Directory.CreateDirectory(destinationDirectory);
                        }

                        // Entries with an empty Name are directory entries; creating their folder
                        // above is all they need.
                        if (file.Name != string.Empty)
                        {
                            // Existing files are overwritten.
                            file.ExtractToFile(destinationPath, true);
                        }
                    }
                    catch (Exception exFile)
                    {
                        // When continuing, the error is only reported and the loop moves on.
                        // Otherwise it propagates: the zip is deleted and the caller's catch
                        // reports it.
                        if (this.ContinueExtractFileWhenException)
                        {
                            DownloadFileException?.Invoke(exFile);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

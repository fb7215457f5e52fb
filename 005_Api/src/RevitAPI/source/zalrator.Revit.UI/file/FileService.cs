/*
 * Locates, reads and writes data files relative to the folder of one assembly, falling back to
 * that assembly's embedded resources. Every lookup goes through GetFilePath, which tries a
 * Resources folder in the parent of the assembly folder, then a Resources subfolder, then the
 * assembly folder itself. Reads take the first hit; writes reuse that hit or create the file in
 * the folder GetFolderPath picks. Write and Read add a stamp: the last-write time is derived from
 * the creation time, the file length and an MD5-based checksum. Read therefore returns text only
 * when content and timestamps are unchanged and the file is at most 7 days old.
 */
using zalrator.Revit.Api.Utils;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// FileService
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// Folder name searched for by GetFilePath and GetFolderPath, both inside the parent of the
        /// assembly folder and inside the assembly folder itself.
        /// </summary>
        private const string RESOURCES = "Resources";
        /// <summary>
        /// Set once by a constructor; its Location anchors every disk path here and its manifest
        /// resources are the embedded fallback.
        /// </summary>
        private readonly Assembly assembly;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="type">Type</param>
        public FileService(Type type)
        {
            this.assembly = type.Assembly;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="assembly">Assembly</param>
        public FileService(Assembly assembly)
        {
            this.assembly = assembly;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public FileService()
        {
            // Uses whatever assembly StackTraceUtils.GetCallingAssembly returns, so which folder
            // and resources are used depends on where the service is constructed.
            this.assembly = StackTraceUtils.GetCallingAssembly();
        }

        /// <summary>
        /// GetAssembly
        /// </summary>
        /// <returns>Return Assembly to work with</returns>
        public Assembly GetAssembly()
        {
            return this.assembly;
        }

        /// <summary>
        /// GetAssemblyPath
        /// </summary>
        /// <returns>Return AssemblyLocation directory</returns>
        public string GetAssemblyPath()
        {
            // Directory holding the assembly file; GetBundlePath treats a null or empty result as
            // having no bundle.
            return Path.GetDirectoryName(this.GetAssembly().Location);
        }

        /// <summary>
        /// GetBundlePath - Return Directory of .bundle
        /// </summary>
        /// <param name="upPath">0</param>
        /// <returns>Directory of .bundle</returns>
        public string GetBundlePath(int upPath = 0)
        {
            var result = GetAssemblyPath();

            if (result == null) return null;
            if (result == "") return null;
            // Climbs at most 6 directory levels looking for a folder whose name ends with .bundle,
            // compared case-sensitively.
            int maxPath = 6;
            string constBundle = ".bundle";
            try
            {
                int i;
                // After the loop, i counts how many levels above the assembly folder the .bundle
                // folder sits. If the climb reaches the drive root, DirectoryName becomes null,
                // the next FileInfo throws and the catch yields null.
                for (i = 0; i < maxPath; i++)
                {
                    var fileInfo = new FileInfo(result);
                    if (fileInfo.Name.EndsWith(constBundle))
                    {
                        break;
                    }
                    result = fileInfo.DirectoryName;
                }
                // i equal to maxPath means no .bundle folder was met within 6 levels, so null is
                // returned.
                if (i < maxPath)
                {
                    result = GetAssemblyPath();
                    // Rebuilds the path from the assembly folder with i - 1 - upPath '..'
                    // segments, then DirectoryName drops one more level. Example: an assembly in
                    // X.bundle/Contents/2021 gives i = 2. With upPath 0, one '..' yields
                    // X.bundle/Contents and DirectoryName gives X.bundle. With upPath 1, no '..'
                    // is added and the result is X.bundle/Contents.
                    for (int j = 1 + upPath; j < i; j++)
                    {
                        result = Path.Combine(result, "..");
                    }
                    FileInfo fileInfoResult = new FileInfo(result);
                    result = fileInfoResult.DirectoryName;
                    return result;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Return Object T from Deserialize file.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="name">File name with extension.</param>
        /// <returns>Return Object T</returns>
        public T GetFileDeserialize<T>(string name)
        {
            // GetFile reads either a disk file or an embedded resource. If neither exists,
            // default(T) is returned without calling the JSON service, e.g. null for reference
            // types.
            string json = GetFile(name);
            if (json == null)
            {
                return default;
            }
            return new JsonService().Deserialize<T>(json);
        }

        /// <summary>
        /// GetFilePath file path of a Stream if Exists.
        /// </summary>
        /// <param name="name">File name with extension.</param>
        /// <returns>File Path</returns>
        public string GetFilePath(string name)
        {
            string assemblyPath = this.GetAssemblyPath();

            // First choice is Resources in the parent of the assembly folder. Example: an assembly
            // in A/Contents gives A/Contents/../Resources/name, returned without normalizing.
            string newPath = Path.Combine(assemblyPath, "..", RESOURCES, name);
            if (File.Exists(newPath))
            {
                return newPath;
            }

            // Second choice is Resources inside the assembly folder.
            newPath = Path.Combine(assemblyPath, RESOURCES, name);
            if (File.Exists(newPath))
            {
                return newPath;
            }

            // Last choice is the assembly folder itself. Null sends GetFile and GetFileImage to
            // embedded resources, and sends SetFile to GetFolderPath.
            newPath = Path.Combine(assemblyPath, name);
            if (File.Exists(newPath))
            {
                return newPath;
            }

            return null;
        }

        /// <summary>
        /// GetFilePath of a Stream if Exists.
        /// </summary>
        /// <returns>Folder Path</returns>
        public string GetFolderPath()
        {
            string assemblyPath = this.GetAssemblyPath();

            // Same search order as GetFilePath but for folders; SetFile and SetFileCheck create
            // new files here.
            string newPath = Path.Combine(assemblyPath, "..", RESOURCES);
            if (Directory.Exists(newPath))
            {
                return newPath;
            }

            newPath = Path.Combine(assemblyPath, RESOURCES);
            if (Directory.Exists(newPath))
            {
                return newPath;
            }

            // Path.Combine with one argument returns it unchanged, so this is the assembly folder
            // itself.
            newPath = Path.Combine(assemblyPath);
            if (Directory.Exists(newPath))
            {
                return newPath;
            }

            return null;
        }

        /// <summary>
        /// Return Text String from file.
        /// </summary>
        /// <param name="name">File name with extension.</param>
        /// <returns>Return String from file</returns>
        public string GetFile(string name)
        {
            // Disk wins over embedded resources: a file found by GetFilePath is read as UTF-8 even
            // if a resource of the same name exists.
            string path = GetFilePath(name);
            if (path != null)
            {

                return GetFileResource(path);
            }

            // Falls back to the first manifest resource whose name ends with name; null when none
            // matches.
            return GetEmbeddedString(name);
        }
        private string GetFileResource(string path)
        {
            // Opens the file read-only; disposing the stream and reader releases the file once the
            // text is read.
            using (Stream stream = File.OpenRead(path))
            {
                if (stream == null) return null;
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Return Image from file.
        /// </summary>
        /// <param name="name">File name with extension.</param>
        /// <returns>Return System.Windows.Media.Imaging.BitmapSource from file</returns>
        public BitmapSource GetFileImage(string name)
        {
            // Only a missing path triggers the embedded fallback; a file that exists but fails to
            // decode yields null from GetFileBitmapSource.
            var path = GetFilePath(name);
            if (path != null)
            {
                return GetFileBitmapSource(path);
            }
            return GetEmbeddedImage(name);
        }
        private BitmapSource GetFileBitmapSource(string path)
        {
            try
            {
                // Any open or decode error yields null instead of throwing.
                return BitmapFrame.Create(File.OpenRead(path));
            }
            catch { return null; }
        }

        //Check if file exists, is unchanged and was created less than 7 days ago
        internal string GetFileCheck(string name)
        {
            // GetFilePath return if file exists
            var path = GetFilePath(name);
            // Text is returned only when the file exists and passes CheckFileResource; otherwise
            // the result is null even though the file is present.
            if (path != null && CheckFileResource(path))
            {
                return GetFileResource(path);
            }
            return null;
        }

        //Set File text
        public bool SetFile(string name, string text)
        {
            // Overwrites the file GetFilePath finds, or else creates it in GetFolderPath's folder.
            // True only means a target path was chosen, since SetFileResource swallows write
            // errors.
            var path = GetFilePath(name);
            if (path != null)
            {
                SetFileResource(path, text);
                return true;
            }
            else
            {
                path = GetFolderPath();
                if (path != null)
                {
                    path = Path.Combine(path, name);
                    SetFileResource(path, text);
                    return true;
                }
            }
            // Reached only when neither an existing file nor a folder was found.
            return false;
        }

        /// <summary>
        /// Same path choice as SetFile, but the written file gets the timestamp stamp that
        /// CheckFileResource later verifies.
        /// </summary>
        internal bool SetFileCheck(string name, string text)
        {
            var path = GetFilePath(name);
            if (path != null)
            {
                SetFileResourceCheck(path, text);
                return true;
            }
            else
            {
                path = GetFolderPath();
                if (path != null)
                {
                    path = Path.Combine(path, name);
                    SetFileResourceCheck(path, text);
                    return true;
                }
            }
            return false;
        }

        private void SetFileResource(string path, string text)
        {
            // Any failure, such as a missing folder or denied access, is swallowed.
            try
            {
                File.Delete(path);
                File.WriteAllText(path, text, Encoding.UTF8);
            }
            catch (Exception) { }
        }
        private void SetFileResourceCheck(string path, string text)
        {
            try
            {
                // Deleting first matters because an earlier stamped write marked the file hidden,
                // and File.WriteAllText cannot overwrite an existing hidden file; File.Delete does
                // nothing when the file is absent.
                File.Delete(path);
                File.WriteAllText(path, text, Encoding.UTF8);
                var fileInfo = new FileInfo(path);
                // The checksum is taken from the bytes just written, so it must follow
                // WriteAllText.
                long path_suum = CheckFileSum(path);
                // Adding 1 keeps the modulus non-zero even for an empty file.
                long length = fileInfo.Length + 1;
                long ticks = DateTime.Now.Ticks;
                long t1 = ticks % length;
                // ticks * t1 can exceed the long range; default unchecked arithmetic wraps it, and
                // CheckFileResource repeats the same arithmetic, so both sides agree.
                long t2 = ticks * t1 % length;
                // Example: length 10, ticks 1234 and checksum 7 give t1 = 4, t2 = 4936 % 10 = 6
                // and t3 = 1234 + 6 + 7 = 1247.
                long t3 = ticks + t2 + path_suum;
                // Timestamps are set after writing because the write itself moves the last-write
                // time. The creation time stores the ticks from which the check recomputes t3.
                File.SetCreationTime(path, new DateTime(ticks));
                File.SetLastWriteTime(path, new DateTime(t3));
                // Adds the hidden flag to the file's existing attributes.
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
            }
            catch (Exception) { }
        }

        private bool CheckFileResource(string path)
        {
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists) return false;
            long path_suum = CheckFileSum(path);
            long length = fileInfo.Length + 1;
            // Recomputes the stamp from the stored creation time, the current length and a fresh
            // checksum of the content.
            long t1, t2, t3; long ticks = fileInfo.CreationTime.Ticks;
            t1 = ticks % length;
            t2 = ticks * t1 % length;
            t3 = ticks + t2 + path_suum;
            // Any change in content or length, or a later write that moves the last-write time,
            // breaks the exact tick match.
            if (fileInfo.LastWriteTime.Ticks != t3) return false;
            TimeSpan ts = DateTime.Now.Subtract(fileInfo.CreationTime);
            // Files created more than 7 days ago by the local clock are rejected even when intact.
            if (ts.TotalDays > 7) return false;
            return true;
        }

        private int CheckFileSum(string path)
        {
            // Folds the 16-byte MD5 of the file into an int; a missing file gives 0.
            int path_suum = 0;
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists) return path_suum;
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    var hash = md5.ComputeHash(stream);
                    foreach (var b in hash)
                    {
                        // Each step shifts the running value left one bit, ORs in the value
                        // shifted right seven bits, then XORs the byte. Example: bytes 3 then 5
                        // give 0 to 3, then (6 | 0) ^ 5 = 3.
                        path_suum = path_suum << 1 | path_suum >> 7;
                        path_suum ^= b;
                    }
                }
            }
            return path_suum;
        }

        private string GetEmbedded(string name)
        {
            // Suffix match using current-culture case-insensitive comparison, so 'a.png' also
            // matches 'data.png'. The first match in the assembly's list wins; null if none
            // matches.
            return GetAssembly().GetManifestResourceNames().FirstOrDefault(e => e.EndsWith(name, StringComparison.CurrentCultureIgnoreCase));
        }

        private BitmapSource GetEmbeddedImage(string name)
        {
            return GetEmbeddedFileBitmapSource(GetEmbedded(name));
        }

        private BitmapSource GetEmbeddedFileBitmapSource(string name)
        {
            try
            {
                // A null name from GetEmbedded makes GetManifestResourceStream throw, and the
                // catch turns that into null.
                return BitmapFrame.Create(GetAssembly().GetManifestResourceStream(name));
            }
            catch { return null; }
        }

        private string GetEmbeddedString(string name)
        {
            return GetEmbeddedFileString(GetEmbedded(name));
        }

        private string GetEmbeddedFileString(string name)
        {
            // Null means no resource name matched.
            if (name == null) return null;
            using (Stream stream = GetAssembly().GetManifestResourceStream(name))
            {
                if (stream == null) return null;
                // Decoded with Encoding.Default, not the UTF-8 used for disk files.
                using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Write the text to the file, stamped to be read back unchanged within 7 days
        /// </summary>
        public bool Write(string name, string text)
        {
            // True means a target path was found; failures inside the stamped write are swallowed.
            return SetFileCheck(name, text);
        }

        /// <summary>
        /// Read the text written by Write, null if missing, changed or older than 7 days
        /// </summary>
        public string Read(string name)
        {
            // Reads from disk only; embedded resources are never consulted.
            return GetFileCheck(name);
        }

        /// <summary>
        /// Get Icon of .bundle 
        /// </summary>
        /// <returns>Return Bitmap Image.</returns>
        public BitmapSource Icon()
        {
            // Returns the image built into IconService rather than a file from the bundle, decoded
            // afresh on each call.
            return new IconService().GetBitmapSource();
        }
    }
}

/*
 * Locates, reads and writes files kept beside the add-in assembly, and builds images and
 * contextual help from them. GetFilePath and GetFolderPath search the same three places in the
 * same order, and the readers and writers resolve their paths through them. Written files carry a
 * timestamp signature: File_WriteAllText sets the creation time to the write moment and the
 * last-write time to that moment plus an offset built from the file length and an MD5-based seed.
 * File_Check recomputes that offset from the creation time and accepts the file only if the values
 * match and the file is at most seven days old. GetBundlePath climbs up from the assembly folder
 * looking for a name with a given ending.
 */
using Autodesk.Revit.UI;

using Resources;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

using System.Windows.Media.Imaging;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// AppFile Helper
    /// </summary>
    public class AppFile
    {
        private const string ResourcesPath = "Resources";

        /// <summary>
        /// Get assembly path.
        /// </summary>
        public static string GetAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        /// <summary>
        /// Search bundle path inside Assembly path.
        /// </summary>
        /// <returns>Return bundle path if found, else return null.</returns>
        public static string GetBundlePath(int upPath = 0)
        {
            // A null assembly directory, or one equal to the StringTable.Text9 value, ends the
            // search at once with null.
            string assemblyPath = GetAssemblyPath();

            string tmp = assemblyPath;

            if (tmp == null) return null;

            if (tmp == StringTable.Text9()) return null;

            int maxUp = 6;
            string bundleExtension = StringTable.Text206();

            try
            {
                int i;
                // Find Search Folder
                for (i = 0; i < maxUp; i++)
                {
                    var tmpDir = new FileInfo(tmp);
                    if (tmpDir.Name.EndsWith(bundleExtension))
                        break;

                    tmp = tmpDir.DirectoryName;
                }

                // Folder Found   
                if (i < maxUp)
                {
                    tmp = assemblyPath;

                    // Builds the result from the assembly path by appending the
                    // StringTable.Text207 segment once per level from 1 + upPath up to, but not
                    // including, i. With i = 3 and upPath = 0 the segment is appended twice (j =
                    // 1, 2); with i = 0 or 1 it is not appended at all. DirectoryName then drops
                    // the final segment.
                    for (int j = 1 + upPath; j < i; j++)
                        tmp = Path.Combine(tmp, StringTable.Text207());

                    var tmpDirBundle = new FileInfo(tmp);
                    tmp = tmpDirBundle.DirectoryName;

                    return tmp;
                }
            }
            catch (Exception)
            {
            }

            // Reached when no name matches within six levels or when the search throws.
            return null;
        }
        #region FileText
        /// <summary>
        /// Write a <see cref="string"/> to a file.
        /// </summary>
        public static bool SetFileWriteAllText(string name, string text)
        {
            // An existing file found by GetFilePath is overwritten in place; otherwise the file is
            // created in the first folder GetFolderPath finds. The return value only reports that
            // a target path was found, because File_WriteAllText swallows its own errors.
            string filePath = GetFilePath(name);
            if (filePath != null)
            {
                File_WriteAllText(filePath, text);
                return true;
            }

            string folderPath = GetFolderPath();
            if (folderPath != null)
            {
                string filePathDebug = Path.Combine(folderPath, name);
                File_WriteAllText(filePathDebug, text);
                return true;
            }

            return false;
        }
        private static void File_WriteAllText(string filePath, string text)
        {
            try
            {
                // Deleting first lets the write succeed even though the previous write left the
                // file hidden; File.Delete does not throw when the file is absent.
                File.Delete(filePath);

                File.WriteAllText(filePath, text, System.Text.Encoding.UTF8);
                var fileInfo = new FileInfo(filePath);

                // The seed is taken after writing, so it depends on the new content. Worked
                // offset: a 10-byte file gives length 11; if writeTime were 100 ticks, time1 = 100
                // % 11 = 1, time2 = (100 * 1) % 11 = 1, and the last-write time becomes 100 + 1 +
                // seed.
                long seed = File_Stamp(filePath);
                var length = fileInfo.Length + 1;
                var writeTime = DateTime.Now.Ticks;
                var time1 = writeTime % length;
                // With real tick counts this product can exceed the long range and wraps under
                // default unchecked arithmetic; File_Check repeats the identical expression, so
                // both sides get the same value.
                var time2 = (writeTime * time1) % length;
                var lastWrite = writeTime + time2 + seed;
                File.SetCreationTime(filePath, new DateTime(writeTime));
                File.SetLastWriteTime(filePath, new DateTime(lastWrite));
                // Adds the hidden attribute to whatever attributes the file already has.
                File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.Hidden);
            }
            catch (Exception)
            {
            }
        }
        public static void DebugFile(string path)
        {
        }
        /// <summary>
        /// Accepts a file only when its last-write ticks equal the value File_WriteAllText derives
        /// from the creation time, the length and the content hash, and when the creation time is
        /// no more than seven days before now. A missing file, changed content or an altered
        /// timestamp gives false.
        /// </summary>
        private static bool File_Check(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists) return false;
            long seed = File_Stamp(filePath);
            var length = fileInfo.Length + 1;
            var writeTime = fileInfo.CreationTime.Ticks;
            var time1 = writeTime % length;
            var time2 = (writeTime * time1) % length;
            var lastWrite = writeTime + time2 + seed;
            if (fileInfo.LastWriteTime.Ticks != lastWrite) return false;
            var now = DateTime.Now;
            now = new DateTime(now.Ticks);
            if (now.Subtract(fileInfo.CreationTime).TotalDays > 7) return false;
            return true;
        }
        /// <summary>
        /// Create a Seed from Hash of file
        /// </summary>
        private static int File_Stamp(string filePath)
        {
            // Folds the 16 MD5 bytes into an int: each step shifts the seed left one bit, ORs in
            // the seed shifted right seven bits, then XORs in the byte. For bytes 5 then 3: 0
            // becomes 5, then (10 | 0) ^ 3 = 9. A missing file gives 0.
            var seed = 0;
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists) return seed;
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                foreach (var item in md5.ComputeHash(stream))
                {
                    seed = (seed << 1) | (seed >> 7);
                    seed ^= item;
                }
            }
            return seed;
        }
        #endregion

        #region ExtensionFile

        /// <summary>
        /// Get File Path with a <paramref name="name"/>.
        /// </summary>
        /// <param name="name">Name with extension.</param>
        /// <returns></returns>
        public static string GetFilePath(string name)
        {
            // Checks three places in order: Text207 then Text208 under the assembly folder, then
            // Text208 directly under it, then the assembly folder itself. The first file that
            // exists wins.
            string path = GetAssemblyPath();
            string filePath;

            filePath = Path.Combine(path, StringTable.Text207(), StringTable.Text208(), name);
            if (File.Exists(filePath)) return filePath;

            filePath = Path.Combine(path, StringTable.Text208(), name);
            if (File.Exists(filePath)) return filePath;

            filePath = Path.Combine(path, name);
            if (File.Exists(filePath)) return filePath;

            return null;
        }
        /// <summary>
        /// Get folder path.
        /// </summary>
        public static string GetFolderPath()
        {
            // Uses the same search order as GetFilePath but tests for folders; the last candidate
            // is the assembly folder itself.
            string path = GetAssemblyPath();

            string filePath;

            filePath = Path.Combine(path, StringTable.Text207(), StringTable.Text208());
            if (Directory.Exists(filePath)) return filePath;

            filePath = Path.Combine(path, StringTable.Text208());
            if (Directory.Exists(filePath)) return filePath;

            filePath = Path.Combine(new string[] { path });
            if (Directory.Exists(filePath)) return filePath;

            return null;
        }

        /// <summary>
        /// Get File in the Assembly Path with a <paramref name="name"/>.
        /// </summary>
        /// <param name="name">Name with Extension.</param>
        /// <returns>File root path else null.</returns>
        public static string GetFile(string name, bool checkTime = false)
        {
            string filePath = GetFilePath(name);
            if (filePath != null)
            {
                // With checkTime set, a file that fails File_Check reads as absent, so callers
                // cannot tell a stale or altered file from a missing one.
                if (checkTime && !File_Check(filePath)) return null;
                return File_ReadAllText(filePath);
            }

            return null;
        }

        /// <summary>
        /// Read all text <see cref="string"/> from a file.
        /// </summary>
        private static string File_ReadAllText(string filePath)
        {
            using (Stream stream = File.OpenRead(filePath))
            {
                if (stream == null) return null;
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    // Decodes as UTF-8, the same encoding File_WriteAllText uses.
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Get BitmapSource from resources.
        /// </summary>
        /// <param name="iconPath">Resources path</param>
        /// <returns>Return new image if resource exist, then null.</returns>
        private static BitmapSource File_GetBitmapSource(string iconPath)
        {
            string location = GetFilePath(iconPath);

            if (location != null)
            {
                return GetBitmapSource(location);
            }

            return null;
        }
        /// <summary>
        /// Get BitmapSource from a file.
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <returns>Return new image if file exist, then null.</returns>
        private static BitmapSource GetBitmapSource(string filePath)
        {
            // Any failure to open or decode the file returns null instead of throwing.
            try
            {
                var fileStream = File.OpenRead(filePath);
                BitmapSource result = BitmapFrame.Create(fileStream);
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get <see cref="ContextualHelp"/> File if exists.
        /// </summary>
        /// <param name="name">Name with Extension.</param>
        /// <returns>New <see cref="ContextualHelp"/>.</returns>
        private static ContextualHelp File_GetContextualHelp(string name)
        {
            // A local file found by GetFilePath becomes CHM help. Otherwise a name that starts
            // with the StringTable.Text209 prefix is used as a URL. Anything else, or an exception
            // while constructing the help, gives null.
            string filePath = GetFilePath(name);
            ContextualHelp contextualHelp = null;
            try
            {
                if (filePath != null)
                {
                    contextualHelp = new ContextualHelp(ContextualHelpType.ChmFile, filePath);
                }
                else if (name.StartsWith(StringTable.Text209()))
                {
                    contextualHelp = new ContextualHelp(ContextualHelpType.Url, name);
                }
                return contextualHelp;
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion
    }
}

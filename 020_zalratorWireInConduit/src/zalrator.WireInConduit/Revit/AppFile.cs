/*
 * Locates files beside the add-in assembly and reads or writes them. GetFilePath and GetFolderPath
 * probe a Resources folder above the assembly folder, then one inside it, then the folder itself.
 * GetFile, GetFileImage and GetFileHelp read through GetFilePath, and SetFileWriteAllText writes
 * through both. Written text files are hidden and stamped so their last-write time encodes the
 * creation time, length and an MD5-derived checksum; CheckFileResource recomputes this and also
 * rejects files created more than seven days before. GetBundlePath climbs from the assembly folder
 * to the nearest folder ending in .bundle.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit.Revit
{
    public class AppFile
    {
        private const string MENU_RESOURCES = "Resources";
        public static string GetAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Climbs at most six levels, counting in i how many were needed to reach a folder named
        /// with .bundle; finding none, or any exception, gives null. Example: an assembly in
        /// X.bundle/Contents/Win gives i of 2, so one ".." is appended, and the parent of Win/.. is
        /// X.bundle. Each unit of upPath appends one fewer "..", ending one level nearer the
        /// assembly.
        /// </summary>
        public static string GetBundlePath(int upPath = 0)
        {
            var assemblyPath = GetAssemblyPath();
            var path = assemblyPath;
            if (assemblyPath is null) return null;
            if (assemblyPath == "") return null;

            int countFind = 6;
            string extension = ".bundle";
            try
            {
                int i = 0;
                for (i = 0; i < countFind; i++)
                {
                    FileInfo fileInfo = new FileInfo(path);
                    if (fileInfo.Name.EndsWith(extension))
                    {
                        break;
                    }
                    path = fileInfo.DirectoryName;
                }
                if(i < countFind)
                {
                    path = assemblyPath;
                    for (int i2 = 1 + upPath; i2 < i; i2++) path = Path.Combine(path, "..");
                    FileInfo fileInfo = new FileInfo(path);
                    path = fileInfo.DirectoryName;
                    return path;
                }
            }catch(Exception)
            { }

            return null;
        }

        /// <summary>
        /// Overwrites the file found by GetFilePath, or else creates it in GetFolderPath's folder.
        /// True only means a target path was found, because write errors are swallowed in
        /// SetFileResource.
        /// </summary>
        public static bool SetFileWriteAllText(string name, string text)
        {
            var path = GetFilePath(name);
            if(path != null)
            {
                SetFileResource(path, text);
                return true;
            }

            path = GetFolderPath();
            if (path != null)
            {
                path = Path.Combine(path, name);
                SetFileResource(path, text);
                return true;
            }


            return false;
        }

        private static void SetFileResource(string path, string text)
        {
            try
            {
                // Deleting first matters because the file is marked Hidden below, and overwriting
                // a hidden file with WriteAllText throws UnauthorizedAccessException.
                File.Delete(path);
                File.WriteAllText(path, text, Encoding.UTF8);

                FileInfo fileInfo = new FileInfo(path);
                var sum = CheckFileSum(path);
                var length = fileInfo.Length + 1;
                long time = DateTime.Now.Ticks;
                // Creation time is set to this same now, which CheckFileResource reads back as the
                // base. Worked stamp: a 9-byte file gives modulus 10. Ticks ending in 3 give time1
                // of 3, and time times 3 ends in 9, so time2 is 9 and the last-write time is now
                // plus 9 plus sum.
                long time1 = time % length;
                long time2 = (time * time1) % length;
                long time3 = time + time2 + sum;
                File.SetCreationTime(path, new DateTime(time));
                File.SetLastWriteTime(path, new DateTime(time3));
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
            }
            catch (Exception)
            {
            }
        }

        public static void DebugFile(string path)
        {
        }

        /// <summary>
        /// Valid only when the file exists, its last-write ticks equal the stamp recomputed from
        /// its creation time, current length and checksum, and it was created no more than seven
        /// days ago. Changing the content or touching the file normally breaks the equality.
        /// </summary>
        private static bool CheckFileResource(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists == false) return false;

            var sum = CheckFileSum(path);
            var length = fileInfo.Length + 1;
            long time = fileInfo.CreationTime.Ticks;
            long time1 = time % length;
            long time2 = (time * time1) % length;
            long time3 = time + time2 + sum;

            if (fileInfo.LastWriteTime.Ticks != time3)
                return false;

            var date = DateTime.Now;
            var run = new DateTime(date.Ticks);

            if (run.Subtract(fileInfo.CreationTime).TotalDays > 7)
                return false;

            return true;
        }

        /// <summary>
        /// Method to check file sum, using MD5
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns><see cref="int"/> the sum file</returns>
        private static int CheckFileSum(string path)
        {
            int sum = 0;

            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists == false)
                return sum;

            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                foreach (var item in md5.ComputeHash(stream))
                {
                    // Folds the 16 hash bytes into an int: shift left one, OR in the value shifted
                    // right seven, then XOR the byte. Example: bytes 5 then 3 give 5, then
                    // (10|0)^3 = 9.
                    sum = (sum << 1) | (sum >> 7);
                    sum = sum ^ item;
                }
            }

            return sum;
        }

        /// <summary>
        /// Returns the first existing candidate in the commented order, or null.
        /// </summary>
        public static string GetFilePath(string name)
        {
            string assemblyPath = GetAssemblyPath();

            string filePath;

            //[bundle]/../Resources 
            filePath = Path.Combine(assemblyPath, "..", MENU_RESOURCES, name);
            if (File.Exists(filePath)) return filePath;

            //[bundle]/Resources 
            filePath = Path.Combine(assemblyPath, MENU_RESOURCES, name);
            if (File.Exists(filePath)) return filePath;

            //[bundle]/ 
            filePath = Path.Combine(assemblyPath, name);
            if (File.Exists(filePath)) return filePath;

            return null;
        }

        public static string GetFolderPath()
        {
            string assemblyPath = GetAssemblyPath();

            string folderPath;

            //[bundle]/../Resources 
            folderPath = Path.Combine(assemblyPath, "..", MENU_RESOURCES);
            if (Directory.Exists(folderPath)) return folderPath;

            //[bundle]/Resources 
            folderPath = Path.Combine(assemblyPath, MENU_RESOURCES);
            if (Directory.Exists(folderPath)) return folderPath;

            //[bundle]/ 
            folderPath = Path.Combine(assemblyPath);
            // The last candidate is the assembly folder itself, so null needs that folder to be
            // missing.
            if (Directory.Exists(folderPath)) return folderPath;

            return null;
        }

        /// <summary>
        /// With checkTime, a file failing CheckFileResource's stamp or seven-day test returns null,
        /// as if it were absent.
        /// </summary>
        public static string GetFile(string name, bool checkTime = false)
        {
            string path = GetFilePath(name);
            if (!(path is null))
            {
                if (checkTime)
                {
                    if (!CheckFileResource(path)) return null;
                }

                return GetFileResource(path);
            }
            return null;
        }

        private static string GetFileResource(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                if (stream == null) return null;
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static BitmapSource GetFileImage(string name)
        {
            string path = GetFilePath(name);
            if (path != null)
            {
                return GetFileBitmapSource(path);
            }
            return null;
        }

        private static BitmapSource GetFileBitmapSource(string path)
        {
            try
            {
                return BitmapFrame.Create(File.OpenRead(path));
            }
            catch { return null; }
        }

        /// <summary>
        /// A local file wins as CHM help; otherwise a name starting with http becomes URL help;
        /// neither, or an exception, gives null.
        /// </summary>
        private static ContextualHelp GetFileHelp(string name)
        {
            string path = GetFilePath(name);
            ContextualHelp result = null;
            try
            {
                if (path != null)
                {
                    result = new ContextualHelp(ContextualHelpType.ChmFile, path);
                }
                else if (name.StartsWith("http"))
                {
                    result = new ContextualHelp(ContextualHelpType.Url, name);
                }
                return result;
            }
            catch (Exception)
            { }
            return null;
        }
    }
}

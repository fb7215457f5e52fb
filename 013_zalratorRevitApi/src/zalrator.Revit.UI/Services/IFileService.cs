using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// File Service
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// GetAssembly
        /// </summary>
        Assembly GetAssembly();

        /// <summary>
        /// GetAssemblyPath
        /// </summary>
        string GetAssemblyPath();

        /// <summary>
        /// GetBundlePath based on Directory.GetParent upPath Times.
        /// Ex: upPath = 2, Directory.GetParent(Directory.GetParent(assemblyPath).FullName).FullName
        /// </summary>
        /// <returns>Bundle Path</returns>
        string GetBundlePath(int upPath);

        /// <summary>
        /// Get File Deserialize T
        /// </summary>
        T GetFileDeserialize<T>(string name);

        /// <summary>
        /// GetFilePath
        /// </summary>
        string GetFilePath(string name);

        /// <summary>
        /// GetFolderPath
        /// </summary>
        string GetFolderPath();

        /// <summary>
        /// Get File
        /// </summary>
        string GetFile(string name);

        /// <summary>
        /// Set File
        /// </summary>
        bool SetFile(string name, string text);

        /// <summary>
        /// Get File Image
        /// </summary>
        BitmapSource GetFileImage(string name);

        /// <summary>
        /// Icon from Assembly
        /// </summary>
        BitmapSource Icon();
    }
}

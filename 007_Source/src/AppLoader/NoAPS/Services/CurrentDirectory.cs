using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace zalrator.AppLoader.Services
{
    public class CurrentDirectory : IDisposable
    {
        readonly string currentDirectory;
        /// <summary>
        /// Change CurrentDirectory and have a backup
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CurrentDirectory(string currentDirectory = null)
        {
            this.currentDirectory = Directory.GetCurrentDirectory();
            if (currentDirectory == null)
                currentDirectory = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            Directory.SetCurrentDirectory(currentDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(this.currentDirectory);
        }
    }
}

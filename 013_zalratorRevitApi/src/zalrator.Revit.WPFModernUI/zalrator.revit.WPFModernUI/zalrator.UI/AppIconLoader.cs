using Strings;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Contracts
{
    /// <summary>
    /// Loads the app icon, the library's resource Resources/icon.png.
    /// </summary>
    internal class AppIconLoader
    {
        public ImageSource GetIcon()
        {
            try
            {
                var assemblyName = typeof(AppIconLoader).Assembly.GetName().Name;
                var uri = LazyStringTable.GetString17() + assemblyName + LazyStringTable.GetString18() + LazyStringTable.GetString16();
                return new BitmapImage(new Uri(uri, UriKind.Absolute));
            }
            catch
            {
                return null;
            }
        }
    }
}

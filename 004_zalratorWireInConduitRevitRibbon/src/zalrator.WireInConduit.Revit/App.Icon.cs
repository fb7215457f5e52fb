using System.Windows.Media.Imaging;
using zalrator.Revit.UI;
using Resources;

namespace zalrator.WireInConduit.Revit
{
    // The icon of the ribbon App (023 A/zalrator.WireInConduit.Revit/App.cs, not joined yet: it waits for AppMenu),
    // which CircuitSettingView shows; when that App joins, its file takes `partial` and this member goes.
    public partial class App
    {
        /// <summary>
        /// Get Icon
        /// </summary>
        public static BitmapSource Icon()
        {
            return BitmapExtension.GetBitmapSource(StringTable.Text205());
        }
    }
}

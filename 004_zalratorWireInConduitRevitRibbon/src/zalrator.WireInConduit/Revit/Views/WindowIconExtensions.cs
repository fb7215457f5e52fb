using System.Windows;

namespace zalrator.WireInConduit.Revit.Views.Extensions
{
    public static class WindowIconExtensions
    {
        /// <summary>
        /// The add-in's icon on the window (as CircuitSettingView's own AppIcon)
        /// </summary>
        public static void AppIcon(this Window window)
        {
            var source = App.Icon();
            if (source is null)
                return;
            window.Icon = source;
        }
    }
}

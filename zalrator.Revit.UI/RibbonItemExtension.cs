using Autodesk.Revit.UI;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Fluent setters of <see cref="RibbonItem"/> and <see cref="RibbonButton"/>.
    /// </summary>
    public static class RibbonItemExtension
    {
        public static T SetText<T>(this T ribbonItem, string text) where T : RibbonItem
        {
            ribbonItem.ItemText = text;
            return ribbonItem;
        }

        public static T SetToolTip<T>(this T ribbonItem, string toolTip) where T : RibbonItem
        {
            ribbonItem.ToolTip = toolTip;
            return ribbonItem;
        }

        public static T SetLongDescription<T>(this T ribbonItem, string longDescription) where T : RibbonItem
        {
            ribbonItem.LongDescription = longDescription;
            return ribbonItem;
        }

        /// <summary>
        /// Shows or hides the text of the item on the ribbon (the image stays).
        /// </summary>
        public static T SetShowText<T>(this T ribbonItem, bool showText) where T : RibbonItem
        {
            ribbonItem.GetRibbonItem().ShowText = showText;
            return ribbonItem;
        }

        /// <summary>
        /// Sets the url that F1 opens on the item.
        /// </summary>
        public static T SetContextualHelp<T>(this T ribbonItem, string url) where T : RibbonItem
        {
            ribbonItem.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, url));
            return ribbonItem;
        }

        /// <summary>
        /// Sets the large image from a resource of the calling assembly (or a file beside it, or a pack uri);
        /// a resource that is not there leaves the image as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T SetLargeImage<T>(this T ribbonButton, string resource) where T : RibbonButton
        {
            return ribbonButton.SetLargeImage(resource, Assembly.GetCallingAssembly());
        }

        internal static T SetLargeImage<T>(this T ribbonButton, string resource, Assembly assembly) where T : RibbonButton
        {
            var stream = BitmapExtension.GetResourceStream(resource, assembly);
            if (stream != null)
                SetLargeImage(ribbonButton, stream);
            return ribbonButton;
        }

        static void SetLargeImage(RibbonButton ribbonButton, Stream stream)
        {
            ribbonButton.LargeImage = BitmapExtension.GetBitmapSource(stream);
        }

        internal static void SetLargeImage(RibbonButton ribbonButton, object imageSource)
        {
            ribbonButton.LargeImage = (ImageSource)imageSource;
        }
    }
}

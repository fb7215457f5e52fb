using System;
using System.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;

namespace Contracts
{
    /// <summary>
    /// InfoCenterUtils
    /// </summary>
    internal static class InfoCenterBalloon
    {
        /// <summary>
        /// Show Balloon from InfoCenterPaletteManager.
        /// </summary>
        /// <param name="category">Category for Balloon</param>
        /// <param name="title">message Title</param>
        /// <param name="uri">uri [optional]</param>
        public static void ShowInfoCenterBalloon(string category, string title, string uri = null)
        {
            var isFavorite = false;
            var resultItem = new ResultItem { Category = category, Title = title, IsFavorite = isFavorite };
            // A null, relative or malformed uri makes the Uri constructor throw; that is swallowed
            // so the balloon still shows, without a link.
            try { resultItem.Uri = new Uri(uri); } catch { }
            ComponentManager.InfoCenterPaletteManager.ShowBalloon(resultItem);
        }
    }
}

/*
 * Shows text as a Revit Info Center balloon with the title as category; a null or malformed uri is
 * swallowed, so the balloon appears without a link.
 */
using System;

namespace zalrator.Revit.Api.UI
{
    static class AutodeskUtils
    {
        public static void ShowBalloon(string title, string text, string uri = null)
        {
            var favorited = false;

            var item = new Autodesk.Internal.InfoCenter.ResultItem();
            item.Category = title;
            item.Title = text;
            item.IsFavorite = favorited;
            try
            {
                item.Uri = new Uri(uri);
            }
            catch { }

            Autodesk.Windows.ComponentManager.InfoCenterPaletteManager.ShowBalloon(item);
        }
    }
}

using System.Windows.Media;

namespace zalrator.Windows.Controls.Extensions
{
    /// <summary>
    /// ColorExtension
    /// </summary>
    public static class ColorExtension
    {
        /// <summary>
        /// Read a <see cref="Color"/> from #AARRGGBB, #RRGGBB, #ARGB or #RGB.
        /// </summary>
        public static bool TryMediaColor(this string text, out Color color)
        {
            color = default(Color);
            try
            {
                if (!ColorTranslator.FromHex(text, out byte red, out byte green, out byte blue, out byte alpha))
                    return false;
                color = Color.FromArgb(alpha, red, green, blue);
                return true;
            }
            catch { }
            return false;
        }
    }
}

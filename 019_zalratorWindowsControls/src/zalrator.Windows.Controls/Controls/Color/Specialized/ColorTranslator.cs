/*
 * Converts between hex color strings and separate red, green, blue and alpha bytes. FromHex reads
 * #AARRGGBB, #RRGGBB, #ARGB or #RGB, with alpha first when present. ToHex writes #RRGGBB for
 * opaque colors and #AARRGGBB otherwise, so FromHex can read its output back.
 */
using System;

namespace zalrator.Windows.Controls.Extensions
{
    /// <summary>
    /// ColorTranslator
    /// </summary>
    internal static class ColorTranslator
    {
        /// <summary>
        /// <![CDATA[The Html class in System.DrawingCore is located on https://referencesource.microsoft.com/#System/services/winformsintegration/system/winforms/ColorTranslator.cs]]>
        /// <br/>
        /// <a href="https://referencesource.microsoft.com/#System/services/winformsintegration/system/winforms/ColorTranslator.cs">Reference</a>
        /// </summary>
        public static bool FromHex(string hexColor, out byte red, out byte green, out byte blue, out byte alpha)
        {
            // Whitespace is trimmed before the leading '#' characters are removed, so " #FF0000"
            // is accepted.
            hexColor = hexColor.Trim().TrimStart('#'); //get rid of # sign

            // The local names do not match the channels: r ends up as alpha, g as red, b as green
            // and a as blue. For any length other than 8, 6, 4 or 3, these defaults give opaque
            // black: alpha 255 and every color 0.
            string r = "FF";
            string g = "0";
            string b = "0";
            string a = "0";

            if (hexColor.Length == 8)
            {
                r = hexColor.Substring(0, 2); g = hexColor.Substring(2, 2); b = hexColor.Substring(4, 2); a = hexColor.Substring(6, 2);
            }
            else if (hexColor.Length == 6)
            {
                // Six digits carry no alpha, so r keeps "FF". For example, "#FF0000" gives red
                // 255, green 0, blue 0 and alpha 255.
                g = hexColor.Substring(0, 2); b = hexColor.Substring(2, 2); a = hexColor.Substring(4, 2);
            }
            else if (hexColor.Length == 4)
            {
                // In the short form with alpha, each digit is doubled, so "#8F00" gives alpha 0x88
                // = 136 and red 255.
                r = hexColor.Substring(0, 1); g = hexColor.Substring(1, 1); b = hexColor.Substring(2, 1); a = hexColor.Substring(3, 1);
                r = r + r; g = g + g; b = b + b; a = a + a;
            }
            else if (hexColor.Length == 3)
            {
                g = hexColor.Substring(0, 1); b = hexColor.Substring(1, 1); a = hexColor.Substring(2, 1);
                g = g + g; b = b + b; a = a + a;
            }

            // Convert.ToByte with base 16 throws a FormatException for non-hex digits, so true is
            // returned only when every pair parses.
            red = Convert.ToByte(g, 16);
            green = Convert.ToByte(b, 16);
            blue = Convert.ToByte(a, 16);
            alpha = Convert.ToByte(r, 16);
            return true;
        }

        /// <summary>
        /// <![CDATA[The Html class in System.DrawingCore is located on https://referencesource.microsoft.com/#System/services/winformsintegration/system/winforms/ColorTranslator.cs]]>
        /// <br/>
        /// <a href="https://referencesource.microsoft.com/#System/services/winformsintegration/system/winforms/ColorTranslator.cs">Reference</a>
        /// </summary>
        public static string ToHex(byte red, byte green, byte blue, byte alpha = 255)
        {
            // Example: ToHex(255, 0, 0, 128) gives "#80FF0000", and ToHex(255, 0, 0) gives
            // "#FF0000".
            return alpha == 255 ? $"#{red:X2}{green:X2}{blue:X2}" : $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
        }
    }
}

using System;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Provides methods to convert colors to and from HTML color codes.
    /// </summary>
    internal static class ColorTranslator
    {
        /// <summary>
        /// Parse a Hex string to get color byte values.
        /// </summary>
        /// <param name="hexColor"></param>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static bool FromHex(string hexColor, out byte red, out byte green, out byte blue, out byte alpha)
        {
            // The leading '#' is optional and whitespace is trimmed. A null input throws here.
            hexColor = hexColor.Trim().TrimStart('#');

            // Alpha defaults to opaque and channels to zero. Any length other than 8, 6, 4 or 3
            // keeps these defaults, giving opaque black with true.
            string _alpha = "FF";
            string _red = "0";
            string _green = "0";
            string _blue = "0";

            // Eight digits are read alpha first (AARRGGBB), which matches what ToHex writes.
            if (hexColor.Length == 8)
            {
                _alpha = hexColor.Substring(0, 2);
                _red = hexColor.Substring(2, 2);
                _green = hexColor.Substring(4, 2);
                _blue = hexColor.Substring(6, 2);
            }
            else if (hexColor.Length == 6)
            {
                _red = hexColor.Substring(0, 2);
                _green = hexColor.Substring(2, 2);
                _blue = hexColor.Substring(4, 2);
            }
            else if (hexColor.Length == 4)
            {
                // Short forms double each digit, so "8F0A" gives alpha 88, red FF, green 00, blue
                // AA.
                _alpha = hexColor.Substring(0, 1);
                _red = hexColor.Substring(1, 1);
                _green = hexColor.Substring(2, 1);
                _blue = hexColor.Substring(3, 1);

                _alpha = _alpha + _alpha;
                _red = _red + _red;
                _green = _green + _green;
                _blue = _blue + _blue;
            }
            else if (hexColor.Length == 3)
            {
                _red = hexColor.Substring(0, 1);
                _green = hexColor.Substring(1, 1);
                _blue = hexColor.Substring(2, 1);

                _red = _red + _red;
                _green = _green + _green;
                _blue = _blue + _blue;
            }

            // Only FormatException is caught, e.g. "GG0000". All outputs are then zero and the
            // result is false.
            try
            {
                red = Convert.ToByte(_red, 16);
                green = Convert.ToByte(_green, 16);
                blue = Convert.ToByte(_blue, 16);
                alpha = Convert.ToByte(_alpha, 16);
                return true;
            }
            catch (FormatException)
            {
                red = 0;
                green = 0;
                blue = 0;
                alpha = 0;
                return false;
            }
        }

        /// <summary>
        /// Format the Color as a string in #FF00FF hexadecimal format.
        /// </summary>
        /// <param name="red">Between 0-255</param>
        /// <param name="green">Between 0-255</param>
        /// <param name="blue">Between 0-255</param>
        /// <param name="alpha">Between 0-255</param>
        /// <returns></returns>
        public static string ToHex(byte red, byte green, byte blue, byte alpha = 255)
        {
            // Opaque colours omit alpha: ToHex(255, 0, 255) is "#FF00FF", and with alpha 128 it is
            // "#80FF00FF". FromHex reads both forms back.
            if (alpha == 255)
                return string.Format("#{0:X2}{1:X2}{2:X2}", red, green, blue);
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
        }
    }
}

using System;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class ColorExtension
    {
        /// <summary>
        /// The color of the hue (degrees), saturation and lightness (0 to 1), with its alpha.
        /// </summary>
        public static System.Drawing.Color setHsl(this System.Drawing.Color color, int alpha, double hue, double saturation, double lightness)
        {
            hue = ((hue % 360) + 360) % 360;
            var chroma = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            var x = chroma * (1 - Math.Abs((hue / 60) % 2 - 1));
            var m = lightness - chroma / 2;
            double r = 0, g = 0, b = 0;
            switch ((int)(hue / 60))
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            int Byte(double value) => (int)Math.Round((value + m) * 255);
            return System.Drawing.Color.FromArgb(alpha, Byte(r), Byte(g), Byte(b));
        }

        /// <summary>
        /// The color as "#AARRGGBB".
        /// </summary>
        public static string toHex(this System.Drawing.Color color)
        {
            return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }
    }
}

/*
 * String helpers for names and values: parenthesis handling, removal of forbidden characters,
 * padding, lenient number parsing that falls back to a leading numeric prefix, and numeric sort
 * keys built from character codes.
 */
using System;
using System.Linq;

namespace zalrator.WireInConduit
{
    internal static class UtilString
    {
        private const char ConstWireSplit = ' ';
        private const char ConstWirePanelStart = '(';
        private const char ConstWirePanelEnd = ')';

        public static bool ParenthesesHas(this string str)
        {
            str = str.Trim();
            return str.StartsWith(ConstWirePanelStart.ToString()) && str.EndsWith(ConstWirePanelEnd.ToString());
        }

        public static string ParenthesesAdd(this string str)
        {
            str = str.Trim();
            return ConstWirePanelStart + str + ConstWirePanelEnd;
        }

        public static string ParenthesesRemove(this string str)
        {
            str = str.Trim();
            // TrimEnd and TrimStart remove every repeated bracket, so ((A)) becomes A; unbalanced
            // text such as (A also loses its (.
            return str.TrimEnd(ConstWirePanelEnd).TrimStart(ConstWirePanelStart);
        }

        /// <summary>
        /// Cuts from the first ( to the last ), so several groups come out as one span. Example: 12
        /// (P1) returns 12 with a trailing space and sets parentheses to (P1). With no valid pair,
        /// parentheses stays empty and the trimmed string is returned.
        /// </summary>
        public static string ParenthesesLast(this string str, out string parentheses)
        {
            parentheses = "";
            str = str.Trim();
            var start = str.IndexOf(ConstWirePanelStart);
            var end = str.LastIndexOf(ConstWirePanelEnd);
            if (start != -1 && end > start)
            {
                parentheses = str.Substring(start, end - start + 1);
                return str.Remove(start, end - start + 1);
            }
            return str;
        }

        public static string ReplaceSpaceWithDash(this string str, string replace = "-")
        {
            return str.Trim().Replace(" ", replace);
        }

        private const string SpecialNeverAllowable = "\\:{}[]|;<>?`~";

        /// <summary>
        /// The input is trimmed first, then each character is kept unless it appears in
        /// SpecialNeverAllowable.
        /// </summary>
        public static string RemoveNotAllowCharacter(this string str)
        {
            str = str.Trim();
            string output = "";
            foreach (var chart in str)
            {
                var allow = true;
                foreach (var special in SpecialNeverAllowable)
                {
                    if (chart == special)
                    {
                        allow = false;
                        break;
                    }
                }
                if (allow)
                    output += chart;
            }
            return output;
        }

        /// <summary>
        /// Pads on the left to longest characters: 12 becomes three spaces followed by 12. Longer
        /// input is returned unchanged, since the loop does not run.
        /// </summary>
        public static string InsertSpace(this string input, int longest = 5)
        {
            string output = input;
            string space = "";
            int actual = input.Length;
            int spaces = longest - actual;

            for (int i = 0; i < spaces; i++)
                space += " ";
            output = space + output;
            return output;
        }

        /// <summary>
        /// Same padding on the right; this one is not an extension method.
        /// </summary>
        public static string InsertSpacesAtEnd(string input, int longest)
        {
            string output = input;
            string space = "";
            int actual = input.Length;
            int spaces = longest - actual;

            for (int i = 0; i < spaces; i++)
                space += " ";
            output += space;
            return output;
        }

        public static int ToInt(this string str)
        {
            try
            {
                return int.Parse(str);
            }
            catch (Exception)
            {
                // The fallback keeps a sign only as the first character, then digits up to the
                // first other character. Example: -5.7 gives -5. A12 leaves an empty prefix whose
                // parse fails, so it gives 0, and out-of-range values also end at 0.
                string output = "";

                str = str.Trim();
                foreach (var chart in str)
                {
                    if ('0' <= chart && chart <= '9')
                    {
                        output += chart;
                        continue;
                    }
                    if ((chart == ('+') || chart == ('-')) && output.Length == 0)
                    {
                        output += chart;
                        continue;
                    }

                    break;
                }
                try
                {
                    return int.Parse(output);
                }
                catch (Exception) { }
            }
            return 0;
        }

        public static double ToDouble(this string str)
        {
            // Commas become dots before parsing with the invariant culture, so 1,5 gives 1.5 and
            // 1,000 gives 1. The fallback keeps sign, digits and dots up to the first other
            // character: 1,5 m gives 1.5, while 1.2.3 fails to parse and gives 0.
            str = str.Replace(',', '.');

            try
            {
                return double.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                string output = "";

                str = str.Trim();
                foreach (var chart in str)
                {
                    if ('0' <= chart && chart <= '9')
                    {
                        output += chart;
                        continue;
                    }
                    if ((chart == ('+') || chart == ('-')) && output.Length == 0)
                    {
                        output += chart;
                        continue;
                    }
                    if (chart == ('.'))
                    {
                        output += chart;
                        continue;
                    }
                    break;
                }

                try
                {
                    return double.Parse(output, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
            }
            return 0.0;
        }

        /// <summary>
        /// Example: 1.5 should be return 1.5
        /// Example: #12 should be return ""
        /// Example: 12#12 should be return 12
        /// </summary>
        public static string ToCircuitString(this string str)
        {
            // Stops at the first character that is not a digit, dot or comma; commas are kept as
            // they are, not converted.
            string output = "";
            str = str.Trim();
            foreach (var chart in str)
            {
                if ('0' <= chart && chart <= '9')
                {
                    output += chart;
                    continue;
                }
                if (chart == '.' || chart == ',')
                {
                    output += chart;
                    continue;
                }
                break;
            }
            return output;
        }

        public static double ToCompare(this string str)
        {
            double value = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Adds each character code and then multiplies by 10: AB gives (65×10 + 66)×10 =
                // 7160.
                value += str[i];
                value *= 10;
            }
            return value;
        }


        public static int ToCompareSpecial(this string str)
        {
            // A nonzero leading integer is used directly: 12 kV gives 12. Otherwise the first
            // space-separated word is read as base-256 character codes: AB gives 65×256 + 66 =
            // 16706. The text 0 also falls through and gives 48.
            int value = str.ToInt();

            if (value != 0)
                return value;

            str = str.Split(' ').FirstOrDefault();
            for (int i = 0; i < str.Length; i++)
            {
                value *= 256;
                value += str[i];
            }
            return value;
        }
    }
}

/*
 * Extension methods that test, add and remove surrounding parentheses, split off a parenthesised
 * part, filter and pad strings, and pull a leading number out of free text. Several methods take
 * their markers and fill characters from string-table entries, so their behaviour follows those
 * values. The numeric parsers first try a full parse and, on failure, scan only the leading
 * characters, returning 0 when nothing parses.
 */
namespace CircuitParameterHelpers
{
    /// <summary>
    /// String Utilities.
    /// </summary>
    internal static class StringExtensions
    {
        #region String

        private const char Space = ' ';
        private const char OpenParenthesis = '(';
        private const char CloseParenthesis = ')';
        private const string ForbiddenChars = @"\:{}[]|;<>?`~";

        /// <summary>
        /// String as parenteses.
        /// </summary>
        public static bool IsWrapped(this string value)
        {
            // Trimming first keeps surrounding whitespace from hiding the markers; both the start
            // and the end check must pass.
            value = value.Trim();
            return value.StartsWith(Resources.StringTable.Text28()) && value.EndsWith(Resources.StringTable.Text29());
        }

        /// <summary>
        /// Set string with parenteses.
        /// </summary>
        public static string Wrap(this string value)
        {
            value = value.Trim();
            return Resources.StringTable.Text28() + value + Resources.StringTable.Text29();
        }

        /// <summary>
        /// Remove parenteses.
        /// </summary>
        public static string StripParens(this string value)
        {
            value = value.Trim();
            // TrimEnd and TrimStart strip every repeated parenthesis at the ends, so "((a))" gives
            // "a", and they also strip an unmatched one, so "a)" gives "a".
            return value.TrimEnd(CloseParenthesis).TrimStart(OpenParenthesis);
        }

        /// <summary>
        /// Remove parenteses and out string.
        /// out string are parenteses. 
        /// </summary>
        public static string SplitParenthetical(this string value, out string parenthetical)
        {
            parenthetical = Resources.StringTable.Text9();

            value = value.Trim();
            // Takes the first '(' and the last ')', so separate groups are cut out as one span: "a
            // (b) c (d)" yields the parenthetical "(b) c (d)" and returns "a ".
            int start = value.IndexOf(OpenParenthesis);
            int end = value.LastIndexOf(CloseParenthesis);

            // When there is no '(' or the last ')' comes before it, the trimmed input is returned
            // and parenthetical keeps its string-table default.
            if (start != -1 && end > start)
            {
                parenthetical = value.Substring(start, end - start + 1);
                return value.Remove(start, end - start + 1);
            }

            return value;
        }

        /// <summary>
        /// Replace empty spaces.
        /// </summary>
        public static string ReplaceSpaces(this string value, string replacement = "-")
        {
            return value.Trim().Replace(Resources.StringTable.Text30(), replacement);
        }

        /// <summary>
        /// Filter string removing forbidden chars.
        /// </summary>
        public static string RemoveForbiddenChars(this string value)
        {
            value = value.Trim();

            string text = Resources.StringTable.Text9();
            string text2 = value;

            // Keeps each character that is not in the string-table Text31 set, appending one
            // character at a time; the inner loop tests membership character by character.
            for (int i = 0; i < text2.Length; i++)
            {
                char c = text2[i];
                bool flag = true;
                string text3 = Resources.StringTable.Text31();

                for (int j = 0; j < text3.Length; j++)
                {
                    char c2 = text3[j];
                    if (c == c2)
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    text += c;
                }
            }

            return text;
        }

        /// <summary>
        /// Add padding left with empty spaces.
        /// </summary>
        public static string PadLeftTo(this string value, int length = 5)
        {
            string text = value;
            string text2 = Resources.StringTable.Text9();
            int currentLength = value.Length;
            // num is the shortfall; when value is already at or past length it is zero or
            // negative, the loop does not run and nothing is added. For "abc" with length 5, two
            // copies of the Text30 entry are prefixed.
            int num = length - currentLength;

            for (int i = 0; i < num; i++)
            {
                text2 += Resources.StringTable.Text30();
            }
            text = text2 + text;
            return text;
        }
        
        /// <summary>
        /// Add padding right with empty spaces.
        /// </summary>
        public static string PadRightTo(string value, int length)
        {
            string text = value;
            string text2 = Resources.StringTable.Text9();
            int currentLength = value.Length;
            // Mirrors PadLeftTo but appends the fill, and it is called as a plain static method
            // because value has no this modifier.
            int num = length - currentLength;

            for (int i = 0; i < num; i++)
            {
                text2 += Resources.StringTable.Text30();
            }
            text += text2;
            return text;
        }
        #endregion

        #region cast

        /// <summary>
        /// string to int
        /// </summary>
        public static int ParseLeadingInt(this string value)
        {
            // A full int.Parse is tried first, and only on an exception does the scan of leading
            // characters run; for example, "12abc" fails the first parse, the scan collects "12",
            // and 12 is returned.
            try
            {
                return int.Parse(value);
            }
            catch (System.Exception)
            {
                var text = Resources.StringTable.Text9();
                value = value.Trim();
                foreach (var c in value)
                {
                    // A sign is accepted only while nothing has been collected, and the first
                    // other non-digit ends the scan, so "-7x" gives -7; a run of digits too large
                    // for int fails the second parse and gives 0.
                    if ((c < '0' || c > '9') && !((c == '-' || c == '+') && text.Length == 0))
                        break;

                    text += c;
                }
                try
                {
                    return int.Parse(text);
                }
                catch (System.Exception)
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// string to double
        /// </summary>
        public static double ParseLeadingDouble(this string value)
        {
            // Commas are turned into dots so that "3,5" parses as 3.5 under the invariant culture.
            value = value.Replace(',', '.');
            try
            {
                return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                var text = Resources.StringTable.Text9();
                value = value.Trim();
                foreach (var c in value)
                {
                    // Dots are accepted anywhere in the leading run, so "2.5mm" gives 2.5; a sign
                    // counts only at the start.
                    if ((c < '0' || c > '9') && !(((c == '-' || c == '+') && text.Length == 0) || c == '.'))
                        break;

                    text += c;
                }
                try
                {
                    return double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// Try to filter the leading number of the string
        /// </summary>
        public static string ExtractNumber(this string value)
        {
            var text = Resources.StringTable.Text9();
            value = value.Trim();
            foreach (var c in value)
            {
                // Collects leading digits, dots and commas with no sign and no parsing, so "12,5
                // kg" collects "12,5" with its separator kept as typed.
                if ((c < '0' || c > '9') && !(c == '.' || c == ','))
                    break;

                text += c;
            }
            return text;
        }

        /// <summary>
        /// To Number
        /// </summary>
        public static double HashChars(this string value)
        {
            // Each character code is added and the total is then multiplied by 10, so "AB" gives
            // (65*10+66)*10 = 7160; the magnitude grows quickly with length.
            double num = 0;
            for (int i = 0; i < value.Length; i++)
            {
                num += value[i];
                num *= 10;
            }
            return num;
        }
        #endregion

        /// <summary>
        /// String Comparer
        /// </summary>
        [System.Obsolete("Use NaturalStringComparer.Instance instead.")]
        public static int NaturalOrderKey(this string value)
        {
            // Check as Int
            int key = ParseLeadingInt(value);
            // A nonzero leading integer is used as the key itself; otherwise characters are folded
            // in base 256 until the first digit.
            if (key != 0) return key;

            for (int i = 0; i < value.Length; i++)
            {
                // Multiplying by 256 before each add gives earlier characters more weight; once in
                // the loop, "ab" folds to 97*256+98 = 24930, and at the first digit the parsed
                // remainder is added and the method returns.
                key *= 256;

                char current = value[i];
                if (current >= '0' && current <= '9')
                {
                    string right = value.Substring(i);
                    key += ParseLeadingInt(right);
                    return key;
                }

                key += current;
            }

            // Last resource
            return key;
        }
    }
}

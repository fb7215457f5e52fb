/*
 * Finds parenthesized groups with a regular expression that matches ( followed by non-) characters
 * and then ), so groups do not nest. The public methods test or return each group's inner text,
 * trimmed and lower-cased. They also give back the text with every group removed and trimmed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit
{
    public static class UtilStringExpression
    {
        static string RegexParenteses(this string text)
        {
            Regex regex = new Regex(@"([^)]*)", RegexOptions.Compiled);
            foreach (Match item in regex.Matches(text))
            {
            }
            return text;
        }

        /// <summary>
        /// Regex Check Parenteses.
        /// </summary>
        public static bool RegexCheckParenteses(this string text, string check, out string output)
        {
            // output starts as the unchanged text and is replaced only on a match. check is
            // compared as given, so it must be lowercase to match. Example: Wire (A) (B) with
            // check b returns true and output Wire, since all groups are removed, not only the
            // matching one.
            output = text;
            Regex regex = new Regex(@"[(][^)]*[)]", RegexOptions.Compiled);

            var items = regex.Matches(text);
            var remaining = regex.Replace(text, string.Empty);

            foreach (Match item in items)
            {
                var value = item.Groups[0].Value.TrimStart('(').TrimEnd(')').Trim().ToLower();
                if (value.Equals(check))
                {
                    output = remaining.Trim();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// textClear is set even when there are no groups, and only the first group's inner text is
        /// returned, or an empty string: x (P1) (P2) returns p1 with textClear x.
        /// </summary>
        public static string RegexHasParenteses(this string text, out string textClear)
        {
            Regex regex = new Regex(@"[(][^)]*[)]", RegexOptions.Compiled);

            var items = regex.Matches(text);
            textClear = regex.Replace(text, string.Empty).Trim();

            foreach (Match item in items)
            {
                var value = item.Groups[0].Value.TrimStart('(').TrimEnd(')').Trim().ToLower();
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Works like RegexHasParenteses but returns every group's inner text in order.
        /// </summary>
        static List<string> RegexHasParenteses2(this string text, out string textClear)
        {
            List<string> items = new List<string>();
            Regex regex = new Regex(@"[(][^)]*[)]", RegexOptions.Compiled);

            var itemsRegex = regex.Matches(text);
            textClear = regex.Replace(text, string.Empty).Trim();

            foreach (Match itemRegex in itemsRegex)
            {
                var item = itemRegex.Groups[0].Value.TrimStart('(').TrimEnd(')').Trim().ToLower();
                items.Add(item);
            }
            return items;
        }
    }
}

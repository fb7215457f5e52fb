/*
 * String extensions that find parenthesised groups with a regular expression taken from the string
 * table. They return the text with all matches removed, and the match text with outer parentheses
 * trimmed, inner whitespace trimmed and converted to lower case. RegexCheckParenteses tests for
 * one specific group, RegexHasParenteses returns the first group, and GetParentheses collects all
 * groups in order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// UtilStringExpression
    /// </summary>
    public static class UtilStringExpression
    {
        /// <summary>
        /// Expression Calculator parenteses
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string EvaluateParentheses(this string text)
        {
            var regex = new Regex(Resources.StringTable.Text32(), RegexOptions.Compiled);
            foreach (Match match in regex.Matches(text))
            {
            }

            return text;
        }

        /// <summary>
        /// RegexCheckParenteses with out text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="check"></param>
        /// <param name="output"></param>
        public static bool RegexCheckParenteses(this string text, string check, out string output)
        {
            // output stays the original text unless a match is found, so a false result leaves it
            // unchanged.
            output = text;
            var regex = new Regex(Resources.StringTable.Text33(), RegexOptions.Compiled);
            var matches = regex.Matches(text);

            // The cleaned text drops every match, not only the one that equals check.
            var clean = regex.Replace(text, string.Empty);

            foreach (var match in matches)
            {
                // Each group is converted to lower case before the comparison, so check must be
                // lower case to ever match: a group reading Hot equals "hot" but never "Hot".
                if (match.ToString().TrimStart('(').TrimEnd(')').Trim().ToLower().Equals(check))
                {
                    output = clean.Trim();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// RegexCheckParenteses get parenteses
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RegexHasParenteses(this string text, out string textClear)
        {
            var regex = new Regex(Resources.StringTable.Text33(), RegexOptions.Compiled);
            var matches = regex.Matches(text);

            // textClear is set before any return, so it holds the text without its groups whether
            // or not a group is found.
            textClear = regex.Replace(text, string.Empty).Trim();

            // Returns on the first match; with no match the method gives an empty string.
            foreach (var match in matches)
            {
                return match.ToString().TrimStart('(').TrimEnd(')').Trim().ToLower();
            }

            return string.Empty;
        }

        /// <summary>
        /// GetParenteses with out clear
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static List<string> GetParentheses(this string text, out string textClear)
        {
            var parentesesList = new List<string>();

            var regex = new Regex(Resources.StringTable.Text33(), RegexOptions.Compiled);
            var matches = regex.Matches(text);

            textClear = regex.Replace(text, string.Empty).Trim();

            foreach (var match in matches)
            {
                // Each group is normalised the same way as in the methods above and added in match
                // order.
                var left = match.ToString().TrimStart('(').TrimEnd(')').Trim().ToLower();
                parentesesList.Add(left);
            }

            return parentesesList;
        }
    }
}

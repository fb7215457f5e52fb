/*
 * Reads the clipboard as rows of cell strings for pasting tabular data. GetTable prefers the HTML
 * format, where regular expressions pull the rows and cells of the first table, and falls back to
 * splitting plain text on line breaks and tabs when there is no HTML or it yields no rows. HTML
 * cells have break and div-end tags turned into newlines, are HTML-decoded, lose their span tags
 * and have quotes trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Clipboard utility class for retrieving data from the clipboard.
    /// </summary>
    public static class ClipboardUtil
    {
        /// <summary>
        /// Gets the clipboard data as a table.
        /// </summary>
        /// <returns>A list of lists containing the clipboard data.</returns>
        public static List<List<string>> GetTable()
        {
            var data = Clipboard.GetDataObject();

            if (data.GetDataPresent(DataFormats.Html))
            {
                var html = ((string)data.GetData(DataFormats.Html));
                var result = GetTableSpan(html);
                // An HTML payload with no matching table gives an empty list, which also sends
                // control to the tab-separated path.
                if (result.Any())
                    return result;
            }

            return GetTableTab();
        }

        private static List<List<string>> GetTableSpan(string html)
        {
            var result = new List<List<string>>();

            // The patterns are lazy and need bare "<table>" and "<tr>" tags with no attributes,
            // while "<td" may carry attributes; without RegexOptions.Singleline '.' stops at
            // newlines, so a row that spans lines is not matched.
            string patternTable = "<table>(.+?)</table>";
            string patternLine = "<tr>(.+?)</tr>";
            string patternCell = "<td.*?>(.+?)</td>";
            string brTag = "<br>";
            string divTag = "</div>";
            string spanTag = "(<span.+?>)|(</span>)";
            var regex = new Regex(spanTag, RegexOptions.Compiled);
            foreach (Match tableM in Regex.Matches(html, patternTable, RegexOptions.IgnoreCase | RegexOptions.Compiled))
            {
                foreach (Match lineM in Regex.Matches(tableM.Groups[1].Value, patternLine, RegexOptions.IgnoreCase | RegexOptions.Compiled))
                {
                    var table = new List<string>();
                    foreach (Match cellM in Regex.Matches(lineM.Groups[1].Value, patternCell, RegexOptions.IgnoreCase | RegexOptions.Compiled))
                    {
                        var cell = cellM.Groups[1].Value;
                        // Break tags become newlines before decoding, so an encoded "&lt;br&gt;"
                        // in the cell text stays a literal tag rather than becoming a line break.
                        cell = cell.Replace(brTag, Environment.NewLine);
                        cell = cell.Replace(divTag, Environment.NewLine);

                        cell = WebUtility.HtmlDecode(cell);
                        // Span tags are removed after decoding, so decoded text that looks like a
                        // span tag is stripped as well.
                        cell = regex.Replace(cell, string.Empty);
                        cell = cell.Trim('\"');
                        table.Add(cell);
                    }
                    result.Add(table);
                }
                // Only the first table is read; any later tables on the clipboard are ignored.
                break;
            }

            return result;
        }

        /// <summary>
        /// Treats each td element as a row and each span inside it as a cell, keeping the whole
        /// span match and stripping the tags afterwards.
        /// </summary>
        private static List<List<string>> GetTableSpanRegexChar(string html)
        {
            var result = new List<List<string>>();
            string brTag = "<br>";
            string divTag = "</div>";
            
            // Two regex one for each `td` line - the other to each `span` in the `td` diferenciating the HTML format 
            var patternLine = new Regex("(<td.+?</td>)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var patternSpan = new Regex("<span.*?>(.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var spanClean = new Regex("(<span.+?>)|(</span>)", RegexOptions.Compiled);

            var matchLine = patternLine.Matches(html);
            foreach (Match m in matchLine)
            {
                var table = new List<string>();
                string search = m.Groups[0].Value;
                foreach (Match t in patternSpan.Matches(search))
                {
                    var cell = t.Groups[0].Value;
                    cell = cell.Replace(brTag, Environment.NewLine);
                    cell = cell.Replace(divTag, Environment.NewLine);

                    var cell2 = spanClean.Replace(cell, string.Empty);

                    cell2 = WebUtility.HtmlDecode(cell2);
                    cell2 = cell2.Trim('\"');
                    table.Add(cell2);
                    System.Console.WriteLine(cell2 ?? string.Empty);
                }
                result.Add(table);
            }
            return result;
        }


        private static List<List<string>> GetTableTab()
        {
            var result = new List<List<string>>();

            var clipboardText = Clipboard.GetText();
            // Trimming '\r', then '\n', then '\r' again turns "abc\r\n" into "abc"; a doubled
            // ending leaves one "\r\n", and the loop below skips the empty last line it produces.
            clipboardText = clipboardText.Trim('\r');
            clipboardText = clipboardText.Trim('\n');
            clipboardText = clipboardText.Trim('\r');

            // Excel just a text with \t \r
            if (clipboardText.StartsWith("\"") && clipboardText.EndsWith("\""))
            {
                clipboardText = clipboardText.Trim('"');
                var excel = new List<string>();
                excel.Add(clipboardText);
                result.Add(excel);
                return result;
            }

            // Doubled quotes collapse to one before splitting, and this applies to every field,
            // not only quoted ones.
            clipboardText = clipboardText.Replace("\"\"", "\"");

            // Use \r \n -> \r ~ Excel avaiable on Older Excel versions
            var lines = clipboardText.Split(new[] { "\r\n", "\r" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                // Only an empty final line is dropped; empty lines in the middle become rows with
                // one empty field.
                if (i == lines.Length - 1 && string.IsNullOrEmpty(lines[i]))
                    break;

                var line = new List<string>();
                var fields = lines[i].Split('\t');

                fields = fields.Select(ClearField).ToArray();

                line.AddRange(fields);
                result.Add(line);
            }

            return result;

            // Trim removes every leading and trailing quote, not just one pair, and a lone quote
            // becomes an empty field.
            string ClearField(string field)
            {
                if (field.StartsWith("\"") && field.EndsWith("\""))
                    return field.Trim('\"');
                return field;
            }
        }
    }
}

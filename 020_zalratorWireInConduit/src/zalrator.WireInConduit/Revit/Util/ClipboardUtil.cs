/*
 * Reads the clipboard as a table, a list of rows of cell strings. GetTable tries the HTML
 * clipboard format first and parses its first table with regular expressions. When there is no
 * HTML, or it yields no rows, it falls back to splitting plain text into lines and tab-separated
 * cells. GetTextEx is a second HTML parser that matches rows across line breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace zalrator.WireInConduit
{
    public static class ClipboardUtil
    { 
        public static List<List<string>> GetTable()
        {
            var data = Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.Html))
            {
                var table = GetText((string)data.GetData(DataFormats.Html));
                // HTML with no matched table or rows gives an empty list, which sends control to
                // the plain-text fallback.
                if (table.Any())
                {
                    return table;
                }
            }
            return GetText();
        }

        /// <summary>
        /// Matches table, then tr, then td, each capturing its inner content lazily. No Singleline
        /// option is set, so '.' does not cross line breaks, and a table, row or cell whose content
        /// spans lines is not matched; th cells are not matched either.
        /// </summary>
        static List<List<string>> GetText(string html)
        {
            List<List<string>> table = new List<List<string>>();
            // define table regular expression
            string mtab = "<table[^>]*?>(.*?)</table>";
            // define row regular expression
            string mtr = "<tr[^>]*?>(.*?)</tr>";
            // define cell regular expression
            string mtd = "<td[^>]*?>(.*?)</td>";

            string brReplaceKey = "<br>";
            string brcReplaceKey = "<br/>";

            Regex regexHtmlTags = new Regex("<[^>]*>", RegexOptions.Compiled);

            // find all instances of table and loop through them
            var tables = Regex.Matches(html, mtab, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            foreach (Match tablematch in tables)
            {
                // find all instances of row and loop through them
                var rows = Regex.Matches(tablematch.Groups[1].Value, mtr, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                foreach (Match rowmatch in rows)
                {
                    List<string> row = new List<string>();
                    // find all instances of cell and loop through them
                    var cells = Regex.Matches(rowmatch.Groups[1].Value, mtd, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    foreach (Match cellmatch in cells)
                    {
                        string cell = cellmatch.Groups[1].Value;
                        // Cleanup order: <br> and <br/> become newlines before tags are stripped,
                        // so the breaks survive; entities are decoded, then leftover tags are
                        // stripped and quotes trimmed. Example: <b>A</b><br>B&amp;C gives A,
                        // newline, B&C. Replace is case-sensitive, so <BR> is stripped as a tag
                        // instead of becoming a newline.
                        cell = cell.Replace(brReplaceKey, Environment.NewLine);
                        cell = cell.Replace(brcReplaceKey, Environment.NewLine);
                        cell = System.Net.WebUtility.HtmlDecode(cell);
                        cell = regexHtmlTags.Replace(cell, string.Empty);
                        cell = cell.Trim('"');
                        row.Add(cell);
                    }
                    // A row with no td cells still adds an empty row.
                    table.Add(row);
                }
                // only return the first table in html
                return table;
            }
            return table;
        }

        /// <summary>
        /// Rows are matched across the whole HTML, over all tables, and (.|\n) lets rows and cells
        /// span lines. Groups[0] keeps the tag-wrapped match, which the tag regex then strips. Tags
        /// are stripped before decoding, so an encoded &amp;lt;b&amp;gt; survives as the text
        /// &lt;b&gt;. Each cell is also written to the console.
        /// </summary>
        static List<List<string>> GetTextEx(string html)
        {
            var table = new List<List<string>>();

            string brReplaceKey = "<br>";
            string brcReplaceKey = "<br/>";

            Regex regexRows = new Regex(@"<tr[^>]*?>(.|\n)*?</tr>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex regexColumns = new Regex(@"<td[^>]*?>(.|\n)*?</td>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex regexHtmlTags = new Regex("<[^>]*>", RegexOptions.Compiled);

            foreach (Match rows in regexRows.Matches(html))
            {
                var row = new List<string>();

                string valueRow = rows.Groups[0].Value;
                var column = regexColumns.Matches(valueRow);
                foreach (Match columns in column)
                {
                    string valueCol = columns.Groups[0].Value;
                    valueCol = valueCol.Replace(brReplaceKey, Environment.NewLine);
                    valueCol = valueCol.Replace(brcReplaceKey, Environment.NewLine);

                    string valueResult = regexHtmlTags.Replace(valueCol, string.Empty);
                    valueResult = System.Net.WebUtility.HtmlDecode(valueResult);
                    valueResult = valueResult.Trim('"');

                    row.Add(valueResult);
                    Console.WriteLine(valueResult ?? "");
                }

                table.Add(row);

            }

            return table;
        }

        static List<List<string>> GetText()
        {
            var table = new List<List<string>>();
            string text = Clipboard.GetText();
            // Remove the last line of the table.
            text = text.Trim('\r');
            // Trim works on both ends and each call strips one character kind, so the \r, \n, \r
            // sequence is needed to peel a trailing CRLF. Example: X\r\n\r\n becomes X\r\n, which
            // splits into X and an empty last line that the loop skips.
            text = text.Trim('\n');
            text = text.Trim('\r');

            // When have \" and \" is just cell
            if (text.StartsWith("\"") && text.EndsWith("\""))
            {
                // Text wrapped in quotes is one cell with embedded tabs and breaks kept: "a\tb"
                // yields the single cell a\tb.
                text = text.Trim('"');
                var row = new List<string>();
                row.Add(text);
                table.Add(row);
                return table;
            }
            // CRLF is reduced to CR so both endings split on \r; a lone \n is not a separator and
            // stays inside a cell.
            text = text.Replace("\r\n", "\r");

            // Split the table into lines.
            var lines = text.Split('\r');

            // Foreach line, split the cells and add them to the table.
            for (int i = 0; i < lines.Length; i++)
            {
                // Ignore last empty row. 
                if (i == lines.Length - 1)
                    if (string.IsNullOrEmpty(lines[i]))
                        break;

                var row = new List<string>();
                var cells = lines[i].Split('\t');

                // remove the " mark
                cells = cells.Select(s =>
                {
                    // Only cells both starting and ending with a quote lose their quotes.
                    if (s.StartsWith("\"") && s.EndsWith("\""))
                        return s.Trim('"');
                    return s;
                }).ToArray();

                row.AddRange(cells);
                table.Add(row);
            }

            // Return the table.
            return table;
        }
    }
}

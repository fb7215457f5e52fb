/*
 * Reads tabular data from the clipboard as rows of cell strings. GetTable first tries the HTML
 * clipboard format, parsing the first table with regular expressions. It falls back to splitting
 * the plain text on line breaks and tabs when there is no HTML or the HTML holds no rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;

namespace zalrator.Windows.Controls.Extensions
{
    /// <summary>
    /// ClipboardUtil
    /// </summary>
    public static class ClipboardUtil
    {
        /// <summary>
        /// GetTable
        /// </summary>
        public static List<List<string>> GetTable()
        {
            var dataObject = Clipboard.GetDataObject();
            if (dataObject.GetDataPresent(DataFormats.Html))
            {
                var listText = GetText((string)dataObject.GetData(DataFormats.Html));
                // An HTML fragment without any matched rows gives an empty list, which sends
                // control to the plain-text parser.
                if (listText.Any())
                {
                    return listText;
                }
            }
            return GetText();
        }

        private static List<List<string>> GetText(string html)
        {
            var data = new List<List<string>>();

            // These lazy patterns are used without RegexOptions.Singleline, so '.' stops at line
            // breaks. Only tables, rows and cells whose content sits on one line are matched.
            var url = "<table[^>]*?>(.*?)</table>"; // <table>...LIST...</table>
            var row = "<tr[^>]*?>(.*?)</tr>"; // <tr>...LIST...</tr>
            var cell = "<td[^>]*?>(.*?)</td>"; // <td>...LIST...</td>
            var brRegex = "<br>";
            var brslashRegex = "<br/>";
            var removeRegex = new Regex("<[^>]*>", RegexOptions.Compiled);

            foreach (Match eachTable in Regex.Matches(html, url, RegexOptions.IgnoreCase | RegexOptions.Compiled))
            {
                foreach (Match eachRow in Regex.Matches(eachTable.Groups[1].Value, row, RegexOptions.IgnoreCase | RegexOptions.Compiled))
                {
                    var listString = new List<string>();
                    foreach (Match eachCell in Regex.Matches(eachRow.Groups[1].Value, cell, RegexOptions.IgnoreCase | RegexOptions.Compiled))
                    {
                        var value = eachCell.Groups[1].Value;
                        // Line breaks are turned into newlines before the tag-stripping step,
                        // which would otherwise delete them. The replacements are case-sensitive,
                        // so "<BR>" is simply removed.
                        value = value.Replace(brRegex, System.Environment.NewLine);
                        value = value.Replace(brslashRegex, System.Environment.NewLine);
                        value = WebUtility.HtmlDecode(value);
                        value = removeRegex.Replace(value, string.Empty);
                        value = value.Trim('"');
                        listString.Add(value);
                    }
                    data.Add(listString);
                }
                // Returning inside the loop means only the first table's rows are kept.
                return data;
            }
            return data;
        }

        private static List<List<string>> GetText()
        {
            var data = new List<List<string>>();
            var text = Clipboard.GetText();

            // remove \r\n
            text = text.Trim('\r');
            // Each Trim works on both ends, so "a\tb\r\n" becomes "a\tb" after the three calls.
            text = text.Trim('\n');
            text = text.Trim('\r');


            // Text wrapped in quotes as a whole is taken as one cell, with its inner line breaks
            // and tabs kept.
            if (text.StartsWith("\"") && text.EndsWith("\""))
            {
                text = text.Trim('"');
                var lisText = new List<string>();
                lisText.Add(text);
                data.Add(lisText);
                return data;
            }

            text = text.Replace("\r\n", "\r");
            var lines = text.Split('\r');
            for (int i = 0; i < lines.Length; i++)
            {
                // A trailing empty line is skipped, so empty clipboard text gives no rows.
                // Example: "1\t2\r\n3\t4" yields [["1","2"],["3","4"]].
                if (i == lines.Length - 1 && string.IsNullOrEmpty(lines[i]))
                    break;
                var line = new List<string>();
                var lisText = lines[i].Split('\t');
                lisText = lisText.Select(s => s.StartsWith("\"") && s.EndsWith("\"") ? s.Trim('"') : s).ToArray();
                line.AddRange(lisText);
                data.Add(line);
            }
            return data;
        }
    }
}

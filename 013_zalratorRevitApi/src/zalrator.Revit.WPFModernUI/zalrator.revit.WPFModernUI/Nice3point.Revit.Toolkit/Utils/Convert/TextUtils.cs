using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Contracts
{
    /// <summary>
    /// Manipulating and extracting data from strings
    /// </summary>
    internal class TagExtractor
    {
        /// <summary>
        /// Removes the HTML tags.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="tags">The tags.</param>
        /// <returns>System.String.</returns>
        public static string ExtractTags(string text, out string[] tags)
        {
            var tagsConntents = new List<string>();
            // The lazy "<.+?>" matches each tag separately; "<>" is not matched because at least
            // one character is required. For example, "a<B>c</b>" returns "ac" with tags ["b",
            // "/b"], and closing tags keep their slash. Text without tags comes back unchanged
            // with an empty array.
            var r = new Regex("<.+?>", RegexOptions.Compiled);
            var mv = r.Matches(text);

            var textRemoved = r.Replace(text, string.Empty);

            foreach (Match m in mv)
            {
                string innerGroup = m.Groups[0].Value;
                string tag = innerGroup.TrimStart('<').TrimEnd('>').ToLower();
                tagsConntents.Add(tag);
            }

            tags = tagsConntents.ToArray();
            return textRemoved;
        }
    }
}

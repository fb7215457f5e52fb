using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// LabelGroupUtils
    /// </summary>
    public static partial class LabelGroupUtils
    {
        /// <summary>
        /// The default group notation, <c>".."</c>.
        /// </summary>
        public const string GroupNotationDefault = "..";
        /// <summary>
        /// The group-range notation inserted between the two group labels in the resulting string.
        /// Default is <c>".."</c>. Change to <c>"-"</c> for a cleaner look in tables.
        /// </summary>
        /// <example>
        /// LabelGroupUtils.GroupNotation = "-";
        /// </example>
        public static string GroupNotation { get; set; } = GroupNotationDefault;

        /// <summary>
        /// Optional custom formatter for the final range string.
        /// Signature: <c>(prefix, min, max, suffix) => formattedString</c>.
        /// When <c>null</c> the built-in format is used (<c>"CKT-1..CKT-36"</c>).
        /// </summary>
        /// <example>
        /// <code>
        /// // "CKT-1 → CKT-36"
        /// LabelGroupUtils.FormatLabelRange = (p, mn, mx, s) => $"{p}{mn}{s} → {p}{mx}{s}";
        ///
        /// // "[CKT-1..CKT-36]"
        /// LabelGroupUtils.FormatLabelRange = (p, mn, mx, s) => $"[{p}{mn}{s}..{p}{mx}{s}]";
        /// </code>
        /// </example>
        public static Func<string, int, int, string, string>? FormatLabelRange { get; set; } = FormatLabelRangeDefault;

        internal static List<string> GetGroupKeys(IEnumerable<string> values)
        {
            return GroupObjects<string>(values, null).Keys
                .ToList();
        }

        /// <summary>
        /// Lazy prefix plus first digit run: "CKT-12A" gives Prefix "CKT-", Number 12, Suffix "A";
        /// digits after the first run stay in the suffix.
        /// </summary>
        static readonly Regex regexValueSplit = new Regex(@"(.*?)(\d+)(.*)");
        private static LabelRange<T> Parse<T>(T item, Func<T, string> selector)
        {
            if (item is null)
                throw new ArgumentNullException(nameof(item));

            var label = selector.Invoke(item);
            var match = regexValueSplit.Match(label);
            // A label with no digits becomes its own prefix, with Number left at 0 and Suffix null
            // rather than empty.
            if (!match.Success)
            {
                return new LabelRange<T>
                {
                    Source = item,
                    Text = label,
                    Prefix = label,
                    Suffix = null,
                };
            }

            return new LabelRange<T>
            {
                Source = item,
                Text = label,
                Prefix = match.Groups[1].Value,
                Number = int.Parse(match.Groups[2].Value),
                Suffix = match.Groups[3].Value,
            };
        }
        private static string FormatLabelRangeDefault(string prefix, int minValue, int maxValue, string suffix)
        {
            // A range of one collapses to a single label, e.g. ("CKT-", 5, 5, "") gives "CKT-5"
            // instead of "CKT-5..CKT-5".
            if (minValue == maxValue)
            {
                return $"{prefix}{minValue}{suffix}";
            }

            // GroupNotation is read on every call, so changing it affects all later formatting.
            return $"{prefix}{minValue}{suffix}{GroupNotation}{prefix}{maxValue}{suffix}";
        }


        /// <summary>
        /// Parsed label; Number is 0 when the label held no digits.
        /// </summary>
        internal class LabelRange<T>
        {
            public T Source { get; set; }
            public string Text { get; set; }
            public string Prefix { get; set; }
            public int Number { get; set; }
            public string Suffix { get; set; }
        }
    }
}

/*
 * Groups labels whose names end in a number into compact range keys, so items such as "C1", "C2"
 * and "C3" come back under one key "C1..C3". GroupObjects turns each input into a string and
 * parses it into a prefix, a final number and a suffix. It buckets the parsed labels by prefix and
 * suffix, and GroupConsecutiveKey splits each bucket into runs of consecutive numbers. The static
 * GroupNotation and FormatLabelRange settings are shared by all callers and shape every key
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class LabelGroupUtils
    {
        /// <summary>
        /// The lazy prefix and the digit-free suffix make the number the last run of digits in the
        /// string, as in "A1B23x", which gives prefix "A1B", number 23 and suffix "x". A string
        /// with no digit does not match.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^(.*?)(\d+)([^0-9]*)$", RegexOptions.Compiled);

        public const String GroupNotationDefault = "..";
        /// <summary>
        /// The default FormatRange reads this value each time it builds a key, so changing it
        /// affects later calls. An empty or null value turns off range grouping.
        /// </summary>
        public static String GroupNotation { get; set; } = GroupNotationDefault;
        /// <summary>
        /// Replacing this delegate changes how both single-number keys and range keys are spelled.
        /// </summary>
        public static Func<String, Int32, Int32, String, String> FormatLabelRange { get; set; } = FormatRange;

        internal static List<String> GroupStrings(IEnumerable<String> inputs)
        {
            var result = GroupObjects(inputs);
            return result.Keys.ToList();
        }

        public static Dictionary<String, List<T>> GroupObjects<T>(IEnumerable<T> inputs, Func<T, String> inputToString = null)
        {
            // Without a converter, the value's ToString is used, and a null result becomes an
            // empty string.
            if (inputToString == null) inputToString = x => x?.ToString() ?? string.Empty;
            if (inputs == null) throw new ArgumentNullException(nameof(inputs));

            var parsed = inputs
                .Select(e => ParseLabel(e, inputToString))
                .OfType<Label<T>>();

            var result = new Dictionary<String, List<T>>();

            // With no notation, identical strings share one key and no ranges are built.
            if (String.IsNullOrEmpty(GroupNotation))
            {
                foreach (var group in parsed.GroupBy(x => x.OriginalString))
                {
                    var key = group.Key;
                    result[key] = group.Select(x => x.Original).ToList();
                }
                return result;
            }

            // Labels are bucketed by prefix and suffix together. "C1" and "C1a" land in different
            // buckets, and unmatched labels, whose Suffix is null, form their own buckets.
            foreach (var group in parsed.GroupBy(x => new { x.Prefix, x.Suffix }))
            {
                // Group items that don't have a valid number pattern
                if (group.Key.Suffix is null)
                {
                    var key = group.Key.Prefix;
                    result[key] = group.Select(x => x.Original).ToList();
                    continue;
                }
                // Group items that have a valid number pattern, grouping consecutive numbers
                // If there are 1, 2, 4, 5, 7, 9, 10, the result will be:
                // "1..2", "4..5", "7" and "9..10"
                var groupConsecutives = GroupConsecutiveKey(group.Key.Prefix, group.Key.Suffix, group.ToList());
                foreach (var item in groupConsecutives)
                {
                    // When a key is already in the result, the later list replaces the earlier
                    // one.
                    result[item.Key] = item.Value;
                }
                continue;
            }
            return result;
        }

        /// <summary>
        /// Holds one parsed input. A null Suffix marks a string the pattern did not match, and
        /// Number then stays 0.
        /// </summary>
        internal class Label<T>
        {
            public T Original { get; set; }
            public String OriginalString { get; set; }
            public String Prefix { get; set; }
            public Int32 Number { get; set; }
            public String Suffix { get; set; }
        }
        private static Label<T> ParseLabel<T>(T value, Func<T, String> func)
        {
            // A null element in the input throws here while the grouping query is being
            // enumerated.
            if (value == null) throw new ArgumentNullException(nameof(value));
            var originalString = func(value);
            var match = Pattern.Match(originalString);
            if (!match.Success)
            {
                return new Label<T>
                {
                    Original = value,
                    OriginalString = originalString,
                    Prefix = originalString,
                    Suffix = null
                };
            }
            // A digit run too large for Int32 makes Int32.Parse throw an OverflowException.
            return new Label<T>
            {
                Original = value,
                OriginalString = originalString,
                Prefix = match.Groups[1].Value,
                Number = Int32.Parse(match.Groups[2].Value),
                Suffix = match.Groups[3].Value,
            };
        }

        private static Dictionary<String, List<T>> GroupConsecutiveKey<T>(String prefix, String suffix, List<Label<T>> items)
        {
            // The list is sorted by number, so runs are found in a single pass. GroupBy never
            // yields an empty bucket, so list[0] exists.
            var list = items.OrderBy(x => x.Number).ToList();
            var result = new Dictionary<String, List<T>>();
            Int32 start = list[0].Number, end = start;
            var currentGroup = new List<Label<T>> { list[0] };
            for (Int32 i = 1; i < list.Count; i++)
            {
                // A repeated number stays in the current run. For 1, 2, 2, 3, 5 the runs are 1..3,
                // with four items, and 5.
                if (list[i].Number == end || list[i].Number == end + 1)
                {
                    end = list[i].Number;
                    currentGroup.Add(list[i]);
                }
                else
                {
                    var key = FormatLabelRange(prefix, start, end, suffix);

                    result[key] = currentGroup.Select(x => x.Original).ToList();
                    start = end = list[i].Number;
                    currentGroup = new List<Label<T>> { list[i] };
                }
            }
            var key2 = FormatLabelRange(prefix, start, end, suffix);
            result[key2] = currentGroup.Select(x => x.Original).ToList();
            return result;
        }

        /// <summary>
        /// With prefix "C" and suffix "" this gives "C4" for 4..4 and "C4..C7" for 4..7. The prefix
        /// and suffix are repeated on both ends of the range.
        /// </summary>
        private static String FormatRange(String prefix, Int32 start, Int32 end, String suffix)
        {
            return start == end
                ? $"{prefix}{start}{suffix}"
                : $"{prefix}{start}{suffix}{GroupNotation}{prefix}{end}{suffix}";
        }
    }
}

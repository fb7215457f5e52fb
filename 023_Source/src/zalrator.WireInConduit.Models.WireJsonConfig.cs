/*
 * Holds a wire's panel, circuit, size and count fields as strings. It converts them to and from a
 * family name made of space-separated tokens: the circuit, then a run of marker texts repeated
 * once per counted item, then the size, then the wrapped panel. Parsing splits on spaces and
 * counts letters in the second token to rebuild the counts.
 */
using System;
using System.Collections.Generic;
using CircuitParameterHelpers;
using Resources;
#nullable disable
namespace zalrator.WireInConduit.Models
{
    public class WireJsonConfig
    {
        public string Panel { get; set; }
        public string Circuit { get; set; }
        public string Size { get; set; }
        public string FuseCount { get; set; }
        public string NeutralCount { get; set; }
        public string TerminalCount { get; set; }
        public string Rating { get; set; }

        /// <summary>
        /// Fields come out in a fixed order with Circuit first and Panel last, not in declaration
        /// order.
        /// </summary>
        public List<string> Get()
        {
            return new List<string> { Circuit, Size, FuseCount, NeutralCount, TerminalCount, Rating, Panel };
        }

        /// <summary>
        /// For example, Circuit "3", FuseCount "2", NeutralCount "1", zero for the others, Size
        /// "2.5" and Panel "A" give "3", then Text108 twice and Text112 once, then " 2.5 " and
        /// Wrap("A"). Counts that parse to zero or less add no markers.
        /// </summary>
        public string GetFamilyName()
        {
            var separator = ' ';
            var name = string.Empty;
            name += Circuit;
            name += separator;

            var fuseCount = StringExtensions.ParseLeadingInt(FuseCount);
            var neutralCount = StringExtensions.ParseLeadingInt(NeutralCount);
            var terminalCount = StringExtensions.ParseLeadingInt(TerminalCount);
            var ratingCount = StringExtensions.ParseLeadingInt(Rating);

            // The markers always appear in this order: fuse, neutral, terminal, rating. Each run
            // repeats its text once per unit of the parsed count.
            for (int i = 0; i < fuseCount; i++)
            {
                name += StringTable.Text108();
            }
            for (int i = 0; i < neutralCount; i++)
            {
                name += StringTable.Text112();
            }
            for (int i = 0; i < terminalCount; i++)
            {
                name += StringTable.Text113();
            }
            for (int i = 0; i < ratingCount; i++)
            {
                name += StringTable.Text111();
            }

            name += separator;
            name += Size;
            name += separator;
            name += StringExtensions.Wrap(Panel);
            return name;
        }

        /// <summary>
        /// All fields are cleared first. A null name therefore fails in Split and returns false
        /// with every field empty. A one-token name sets Circuit, then fails at parts[1] and
        /// returns false with the other fields empty.
        /// </summary>
        public bool SetFamilyName(string name)
        {
            var separator = ' ';
            Circuit = string.Empty;
            Size = string.Empty;
            FuseCount = string.Empty;
            NeutralCount = string.Empty;
            TerminalCount = string.Empty;
            Rating = string.Empty;
            Panel = string.Empty;
            try
            {
                var parts = name.Split(separator);
                Circuit = parts[0];
                // With four or more tokens the third is the size and the fourth the panel, and any
                // further tokens are ignored. With exactly three tokens the third becomes the
                // panel only if it is wrapped, and otherwise the size.
                if (parts.Length > 3)
                {
                    Size = parts[2];
                    Panel = parts[3];
                }
                else if (parts.Length > 2)
                {
                    if (StringExtensions.IsWrapped(parts[2]))
                        Panel = parts[2];
                    else
                        Size = parts[2];
                }

                // Letters are counted as split parts minus one, so "FFN" split on 'F' gives three
                // parts and a fuse count of 2. Rating adds the counts of 'R' and 'P'. All matching
                // is case-sensitive.
                FuseCount = (parts[1].Split('F').Length - 1).ToString();
                NeutralCount = (parts[1].Split('N').Length - 1).ToString();
                TerminalCount = (parts[1].Split('T').Length - 1).ToString();
                var rating = parts[1].Split('R').Length - 1;
                rating += parts[1].Split('P').Length - 1;
                Rating = rating.ToString();

                Panel = StringExtensions.StripParens(Panel);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}

using System;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class RunsCableUtils
    {
        public const char Separator = 'x';

        /// <summary>
        /// Group 1 is one or more digit runs, each followed by a lowercase x, and group 2 is the
        /// rest. "2x3xCU" gives "2x3x" and "CU". An uppercase X does not match.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^\s*((?:\d+x)+)(.*)$", RegexOptions.Compiled);

        /// <summary>
        /// Try Parse cable as runs and cable
        /// </summary>
        /// <param name="input"></param>
        /// <param name="runs"></param>
        /// <param name="cable"></param>
        /// <returns></returns>
        public static bool TryParse(string input, out int runs, out string cable)
        {
            runs = 0;
            cable = string.Empty;

            if (string.IsNullOrWhiteSpace(input))
                return false;

            var match = Pattern.Match(input.Trim());
            if (!match.Success)
                return false;

            var runsPart = match.Groups[1].Value;
            // Any space after the last x stays in cable, since only the whole input was trimmed.
            cable = match.Groups[2].Value;

            long total = 1;
            bool foundTerm = false;
            // Terms multiply: "2x3x" trims to "2x3", splits into 2 and 3, and gives 6 runs. A zero
            // term makes the whole parse fail.
            foreach (var part in runsPart.TrimEnd(Separator).Split(Separator))
            {
                if (int.TryParse(part, out int num))
                {
                    if (num <= 0) return false;
                    total *= num;
                    foundTerm = true;
                }
                else return false;
            }

            if (!foundTerm) return false;

            runs = (int)total;
            return true;
        }

        /// <summary>
        /// Formats a cable string by extracting and simplifying multipliers.
        /// </summary>
        /// <param name="cableString">Input cable string.</param>
        /// <returns>Formatted string.</returns>
        public static string Format(string cableString)
        {
            if (string.IsNullOrWhiteSpace(cableString))
                return string.Empty;

            if (TryParse(cableString, out int runs, out string cable))
            {
                // Nested multipliers collapse: "2x3xCU" becomes "6xCU", and "1xCU" becomes "CU".
                return Format(runs, cable);
            }

            // fallback
            return cableString;
        }

        /// <summary>
        /// Formats a route by applying runs multiplier to the number of sets in the cable string.
        /// </summary>
        /// <param name="runs">Runs count.</param>
        /// <param name="cable">Cable string.</param>
        /// <returns>Formatted route string.</returns>
        public static string Format(int runs, string cable)
        {
            if (runs <= 0)
                return string.Empty;

            if (string.IsNullOrWhiteSpace(cable))
                return string.Empty;

            // When runs is 1 the cable is returned unchanged, even if it carries its own
            // multiplier.
            if (runs == 1)
                return cable;

            // Multiplies into an existing prefix: Format(2, "3xCU") gives "6xCU".
            if (TryParse(cable, out int originalRuns, out string cablePart))
            {
                runs *= originalRuns;
                cable = cablePart;
            }

            return $"{runs}{Separator}{cable}";
        }

        /// <summary>
        /// Parse cable and extract runs
        /// </summary>
        /// <param name="input"></param>
        /// <param name="runs"></param>
        /// <returns>Return cable</returns>
        public static string Parse(string input, out int runs)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                runs = 0;
                return string.Empty;
            }

            // Input without a prefix counts as one run and is returned untrimmed. Blank input
            // gives zero runs.
            if (TryParse(input, out runs, out string cable))
                return cable;

            runs = 1;
            return input;
        }

        /// <summary>
        /// Parse cable and extract string cable
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Parse(string input)
        {
            return Parse(input, out _);
        }
    }
}

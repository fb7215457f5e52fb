using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Run strings chain positive multipliers before the cable spec, joined by Separator, and the
    /// chain collapses into one run total.
    /// </summary>
    public static class RunsCableUtils
    {
        // Compiled once for efficiency — splits input like "8x3x10 AWG" into leading multiplier and cable spec
        private static readonly Regex _pattern = new Regex(@"^([0-9x]+)x(.+)$", RegexOptions.Compiled);

        /// <summary>
        /// The separator between each run multiplier and the cable spec, e.g. "8x3x10 AWG".
        /// </summary>
        public const char Separator = 'x';

        /// <summary>
        /// Parses a string like "8x3x10 AWG" into its total runs (24) and cable spec ("10 AWG").
        /// Returns false with runs set to zero if the format is invalid.
        /// </summary>
        public static bool TryParse(string input, out int runs, out string cable)
        {
            // runs stays 0 on every failing path, so callers can treat 0 as no parse.
            runs = 0;
            cable = string.Empty;

            if (string.IsNullOrWhiteSpace(input))
                return false;

            // The greedy chain backtracks to the last 'x' that still has text after it, so "8x3x10
            // AWG" splits into "8x3" and "10 AWG", giving 8 * 3 = 24 runs.
            var match = _pattern.Match(input.Trim());
            if (!match.Success)
                return false;

            var multiplierPart = match.Groups[1].Value;
            cable = match.Groups[2].Value;

            // Multiply all chained numbers together — each one is a separate run count to be totalled
            int total = 1;
            bool foundAny = false;

            // Empty tokens, as in "8xx10", fail int.TryParse and reject the whole string.
            foreach (var token in multiplierPart.Split(Separator))
            {
                if (int.TryParse(token, out int n))
                {
                    // A zero or negative multiplier rejects the input, so "0x10" is not read as a
                    // run string.
                    if (n <= 0) return false;
                    total *= n;
                    foundAny = true;
                }
                else
                {
                    return false;
                }
            }

            if (!foundAny)
                return false;

            runs = total;
            return true;
        }

        /// <summary>
        /// Formats runs and cable back into a combined string.
        /// Returns the string unchanged if it cannot be parsed.
        /// </summary>
        public static string Format(string cableString)
        {
            // Normalises a run string: "8x3x10" becomes "24x10", and "1x10 AWG" becomes "10 AWG"
            // because a single run drops the prefix.
            if (string.IsNullOrWhiteSpace(cableString))
                return string.Empty;

            // Use TryParse to extract and multiply runs — handles "8x3x10" → runs=24, cable="10"
            if (TryParse(cableString, out int runs, out string cable))
                return Format(runs, cable);

            return cableString; // Unable to parse, return as-is
        }

        /// <summary>
        /// Formats a total runs number and cable spec into the combined string.
        /// If the cable spec already contains a run multiplier pattern (e.g. "3x10"), it will
        /// be multiplied together and parsed back out — so Format(8, "3x10") and
        /// Format(24, "10") both produce "24x10". (for reasonable looking results round trips)
        /// </summary>
        public static string Format(int runs, string cable)
        {
            if (runs <= 0)
                return string.Empty;

            if (string.IsNullOrWhiteSpace(cable))
                return string.Empty;

            // A single run returns the bare spec without rolling in any multiplier it holds, so
            // Format(1, "3x10") stays "3x10".
            if (runs == 1)
            {
                return cable;
            }

            // If cable already contains a multiplier like "3x10x2" roll it into runs
            if (TryParse(cable, out int extraRuns, out string spec))
            {
                runs *= extraRuns;
                cable = spec;
            }

            // The empty string forces string concatenation; int + char alone would add the
            // character code numerically.
            return runs + "" + Separator + cable;
        }

        /// <summary>
        /// Returns the cable spec from a string and outputs its run count.
        /// Falls back to the input with 1 run if the format is invalid, or empty with 0 runs for empty input.
        /// </summary>
        public static string Parse(string input, out int runs)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                runs = 0;
                return string.Empty;
            }

            if (TryParse(input, out runs, out string cable))
                return cable;

            // Text with no multiplier prefix, such as "10 AWG", counts as one run and is returned
            // unchanged.
            runs = 1;

            return input;
        }

        public static string Parse(string input)
        {
            return Parse(input, out _);
        }
    }
}

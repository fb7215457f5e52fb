/*
 * Resolves a numeric value for a wire size from material tables. FindMaterialSize picks a
 * MaterialSizeData entry by material, temperature and insulation, using MatchesAnyOption for each
 * field. LookupWireSize then regroups that entry's Sizes with GroupBySize into insulation group,
 * then circuit level, then size, then value. It picks one group through a fallback chain and reads
 * the requested size from the first level present at or above the requested circuit. Each step
 * that finds nothing ends the lookup with 0, or with null for FindMaterialSize.
 */
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit;
using zalrator.WireInConduit.Revit.Electrical.MaterialSize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CircuitParameterHelpers;
internal static class WireSizeLookup
{
    /// <summary>
    /// Finds the material size data.
    /// </summary>
    internal static MaterialSizeData FindMaterialSize(this MaterialSizeDatas materialSizeDatas, string material, string temperature, string insulation)
    {
        // A null collection gives null instead of throwing.
        if (materialSizeDatas is null)
            return null;
        // The first match in list order wins, so entry order decides priority when several match,
        // for example one entry using Constant.Any.
        foreach (var materialSizeData in materialSizeDatas)
        {
            if (MatchesAnyOption(materialSizeData.Material, material) && MatchesAnyOption(materialSizeData.Temperature, temperature) && MatchesAnyOption(materialSizeData.Insulation, insulation))
            {
                return materialSizeData;
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as LookupWireSize, with the chosen group name thrown away.
    /// </summary>
    internal static double GetWireSize(this MaterialSizeData materialSizeData, string columnName, int circuit = 3, string insulation = null)
    {
        return materialSizeData.LookupWireSize(columnName, out string _, circuit, insulation);
    }
    internal static double LookupWireSize(this MaterialSizeData materialSizeData, string columnName, out string currentInsulation, int circuit = 3, string insulation = null, string filterInsulation = null)
    {
        // The out value stays null on every early exit and is set only once a group has been
        // chosen.
        currentInsulation = null;
        if (materialSizeData is null)
            return 0;
        // The size must exist in Sizes before any grouping is done; otherwise the result is 0.
        var sizeData = materialSizeData.Sizes.FirstOrDefault(sizeData => sizeData.Size == columnName);
        if (sizeData is null)
            return 0;

        IList<SizeGroup> configs = materialSizeData.Sizes.GroupBySize();
        // Fallback order: first, a group whose name appears as a whole word in insulation, skipped
        // when insulation is blank. Next, a group named exactly filterInsulation. Then a group
        // named "THWN-2". Last, the first group in first-seen order.
        SizeGroup configActive = configs.FirstOrDefault(config => !string.IsNullOrWhiteSpace(insulation) && config.MatchesGroupFilter(insulation))
            ?? configs.FirstOrDefault(config => config.GetSizeName() == filterInsulation)
            ?? configs.FirstOrDefault(config => config.GetSizeName() == "THWN-2")
            ?? configs.FirstOrDefault();

        if (configActive is null)
            return 0;
        currentInsulation = configActive.GetSizeName();

        // The first level that exists decides. If it lacks the size, the result is 0 and higher
        // levels are not tried. Example: circuit 1 with levels {2,3} reads level 2. A circuit
        // above 3 never enters the loop.
        for (int i = circuit; i <= 3; i++)
        {
            if (configActive.GetLevels().TryGetValue(i, out var values))
            {
                if (values.TryGetValue(columnName, out var value))
                {
                    return value;
                }
                return 0;
            }
        }
        return 0;
    }
    internal static bool MatchesGroupFilter(this SizeGroup config, string filter = null)
    {
        return MatchesSizePattern(config.GetSizeName(), filter);
    }
    /// <summary>
    /// A blank filter matches everything. The value is regex-escaped and bounded by \b, so "THW"
    /// does not match inside "THWN".
    /// </summary>
    internal static bool MatchesSizePattern(string value, string filter = null)
    {
        if (string.IsNullOrWhiteSpace(filter))
            return true;

        var pattern = $@"\b{Regex.Escape(value)}\b";
        return Regex.IsMatch(filter, pattern, RegexOptions.IgnoreCase);
    }
    /// <summary>
    /// Splits at the last hyphen only if the suffix parses as an int and the hyphen is not the
    /// first character. "X-2" gives ("X", 2), and "X" gives ("X", 3).
    /// </summary>
    static bool ParseInsulation(string insulation, out string value, out int circuit)
    {
        value = insulation;
        circuit = 3;
        var index = insulation.LastIndexOf('-');
        if (index > 0 && int.TryParse(insulation.Substring(index + 1), out var level))
        {
            value = insulation.Substring(0, index);
            circuit = level;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Groups keep first-seen order. Example: size "12" with {"X-2": 20, "X": 25} yields group X
    /// with level 2 {12:20} and level 3 {12:25}. A repeated (group, level, size) overwrites the
    /// earlier value.
    /// </summary>
    internal static IList<SizeGroup> GroupBySize(this IList<SizeData> sizeDatas)
    {
        List<SizeGroup> result = new List<SizeGroup>();

        foreach (var sizeData in sizeDatas)
        {
            var size = sizeData.Size;
            foreach (var values in sizeData.Values)
            {
                var insulation = values.Key;
                var value = values.Value;

                ParseInsulation(insulation, out var newInsulation, out var circuit);
                var config = result.FirstOrDefault(r => r.GetSizeName() == newInsulation);

                if (config is null)
                {
                    config = new SizeGroup();
                    config.SetSizeName(newInsulation);
                    result.Add(config);
                }

                if (config.GetLevels().ContainsKey(circuit) == false)
                {
                    config.GetLevels()[circuit] = new Dictionary<string, double>();
                }
                config.GetLevels()[circuit][size] = value;
            }
        }

        return result;
    }
    /// <summary>
    /// Both blank is a match. Otherwise each side is split on '|', and any trimmed pair that is
    /// equal ignoring case, or that contains Constant.Any, is a match. Example: "Cu|Al" against
    /// "al" is true.
    /// </summary>
    internal static bool MatchesAnyOption(string materialA, string materialB)
    {
        if (string.IsNullOrWhiteSpace(materialA) && string.IsNullOrWhiteSpace(materialB))
            return true;

        materialA = materialA?.Trim() ?? string.Empty;
        materialB = materialB?.Trim() ?? string.Empty;

        var itensA = materialA.Split('|');
        var itensB = materialB.Split('|');

        foreach (var itemA in itensA)
        {
            var a = itemA.Trim();
            foreach (var itemB in itensB)
            {
                var b = itemB.Trim();

                if (b == Constant.Any || a == Constant.Any)
                    return true;

                if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }
    internal class SizeGroup
    {
        private string sizeName;
        /// <summary>
        /// Maps circuit level to a size-to-value table. GetLevels returns this live dictionary, so
        /// GroupBySize fills it in place.
        /// </summary>
        private Dictionary<int, Dictionary<string, double>> levels = new Dictionary<int, Dictionary<string, double>>();
        public string GetSizeName() => sizeName;
        public void SetSizeName(string value) => sizeName = value;
        public Dictionary<int, Dictionary<string, double>> GetLevels() => levels;
        public void SetLevels(Dictionary<int, Dictionary<string, double>> value) => levels = value;
    }
}

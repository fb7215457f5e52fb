using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit;
using System.Linq;

namespace CircuitParameterHelpers;
internal static class LabelBuilder
{
    /// <summary>
    /// Formats the specified configuration name, file name and model name into a separated string.
    /// </summary>
    /// <returns>
    /// A string containing the non-empty, non-null inputs joined by the separator,
    /// where each field is prefixed with its respective index.
    /// </returns>
    public static string BuildLabel(string config, string file, string rvt, int index = 1, int index2 = 1, int index3 = 1)
    {
        // Sheet index 0 drops the sheet part. For example, BuildLabel("A", "B", "C") gives "1-A",
        // "1-B" and "1-C" joined by Constant.Symbol.
        return BuildCompositeLabel(config, file, rvt, null, index, index2, index3, 0);
    }
    /// <summary>
    /// Formats the specified name prefixed with its index.
    /// </summary>
    /// <returns>
    /// The name prefixed with its index, or an empty string when the name is empty or the index is not positive.
    /// </returns>
    public static string BuildPrefixedLabel(string rvt, int index4 = 1)
    {
        // Only the fourth slot has a positive index, so the output is just "N-rvt", with no
        // separator.
        return BuildCompositeLabel(null, null, null, rvt, 0, 0, 0, index4);
    }
    /// <summary>
    /// Formats the specified configuration name, file name, model name and sheet name into a separated string.
    /// </summary>
    /// <returns>
    /// A string containing the non-empty, non-null inputs joined by the separator,
    /// where each field is prefixed with its respective index.
    /// </returns>
    public static string BuildCompositeLabel(string config, string file, string rvt, string sheet, int index = 1, int index2 = 1, int index3 = 1, int index4 = 0)
    {
        var _config = FormatPart(config, index);
        var _file = FormatPart(file, index2);
        var _rvt = FormatPart(rvt, index3);
        var _sheet = FormatPart(sheet, index4);

        string[] inputs = new[]
        {
            _config,
            _file,
            _rvt,
            _sheet,
        };

        // Empty parts are removed before joining, so no separator is doubled and none trails.
        return string.Join(Constant.Symbol, inputs.Where(s => !string.IsNullOrEmpty(s))).Trim();
    }

    internal static string FormatPart(string name, int index)
    {
        if (string.IsNullOrEmpty(name)) return string.Empty;
        // A non-positive index suppresses the part even when a name is given.
        if (index <= 0) return string.Empty;
        return $"{index}-{name}";
    }
}

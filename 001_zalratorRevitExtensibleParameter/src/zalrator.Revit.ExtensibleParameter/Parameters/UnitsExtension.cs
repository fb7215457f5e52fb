using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Format and parse a <see cref="double"/> value in internal units with <see cref="Units"/> or <see cref="ForgeFormatOptions"/>.
    /// </summary>
    public static class UnitsExtension
    {
        /// <summary>
        /// Parse the <paramref name="input"/> into an internal units value with the <paramref name="options"/>.
        /// </summary>
        public static bool TryParse(ForgeFormatOptions options, string input, out double value, out string message)
        {
            return UnitFormatUtils.TryParse(options.GetUnits(), options.Data, input, out value, out message);
        }

        /// <summary>
        /// Format the internal units <paramref name="value"/> with the <paramref name="options"/>.
        /// </summary>
        public static string Format(ForgeFormatOptions options, double value)
        {
            return UnitFormatUtils.Format(options.GetUnits(), options.Data, value, false);
        }

        /// <summary>
        /// Parse the <paramref name="input"/> into an internal units value of the <paramref name="dataType"/>.
        /// </summary>
        public static bool TryParse(Units units, ForgeDataType dataType, string input, out double value)
        {
            return UnitFormatUtils.TryParse(units, dataType, input, out value);
        }

        /// <summary>
        /// Format the internal units <paramref name="value"/> of the <paramref name="dataType"/>.
        /// </summary>
        public static string Format(Units units, ForgeDataType dataType, double value)
        {
            return UnitFormatUtils.Format(units, dataType, value, false);
        }

        /// <summary>
        /// <see cref="Units"/> that show the <see cref="ForgeFormatOptions.Data"/> as the <paramref name="options"/> say.
        /// </summary>
        static Units GetUnits(this ForgeFormatOptions options)
        {
            var units = new Units(UnitSystem.Metric);
            var formatOptions = new FormatOptions(options.Unit, options.Symbol) { Accuracy = options.Accuracy };
            units.SetFormatOptions(options.Data, formatOptions);
            return units;
        }
    }
}

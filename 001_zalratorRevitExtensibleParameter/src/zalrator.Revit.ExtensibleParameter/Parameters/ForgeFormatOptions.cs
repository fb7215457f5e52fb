/*
 * Holds the data type, unit, symbol and accuracy that together describe how a double is formatted.
 * Callers can pick the unit and symbol by index from the lists that FormatOptionsExtension reports
 * as valid for the current data type or unit. SetForgeUnitType resets the symbol through
 * SetForgeSymbolType when the old symbol no longer fits the new unit, so the unit should be chosen
 * before the symbol. The extension methods change the instance they receive and return it, so
 * calls can be chained, and a null instance passes through as null.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Stores the Forge Format Options that define how a <see cref="double"/> value is displayed.
    /// </summary>
    public class ForgeFormatOptions
    {
        /// <summary>
        /// Defaults describe a plain number in the General unit with no symbol and an accuracy of
        /// 1.0.
        /// </summary>
        public ForgeDataType Data { get; set; } = ForgeDataTypeId.Number;
        public ForgeUnitType Unit { get; set; } = ForgeUnitTypeId.General;
        public ForgeSymbolType Symbol { get; set; } = ForgeSymbolTypeId.None;
        public double Accuracy { get; set; } = 1.0;
        public override string ToString()
        {
            return $"{Data} {Unit} {Symbol} {Accuracy}";
        }
        /// <summary>
        /// The three type ids must match exactly, while accuracy only has to fall within 1e-9, so
        /// 0.01 and 0.010000000001 count as equal; options must not be null because its members are
        /// read directly.
        /// </summary>
        public bool IsAlmostEqualTo(ForgeFormatOptions options)
        {
            if (Data != options.Data) return false;
            if (Unit != options.Unit) return false;
            if (Symbol != options.Symbol) return false;
            return UtilDouble.IsAlmostEqualTo(Accuracy, options.Accuracy, 1e-9);
        }
        /// <summary>
        /// Unit becomes the first valid unit for the data type, or the default value when that list
        /// is empty; the symbol is set to None without checking it against that unit.
        /// </summary>
        public static implicit operator ForgeFormatOptions(ForgeDataType data) => new ForgeFormatOptions()
        {
            Data = data,
            Unit = FormatOptionsExtension.GetValidForgeUnitTypes(data).FirstOrDefault(),
            Symbol = ForgeSymbolTypeId.None,
            Accuracy = 1.0
        };
        /// <summary>
        /// Only the data type survives this conversion, and a null options object throws when Data
        /// is read.
        /// </summary>
        public static implicit operator ForgeDataType(ForgeFormatOptions options) => options.Data;
        /// <summary>
        /// Each access builds a new instance, so a caller that changes the result does not affect
        /// later callers; accuracy here is 1e-6, not the 1.0 default.
        /// </summary>
        public static ForgeFormatOptions General => new ForgeFormatOptions
        {
            Data = ForgeDataTypeId.Number,
            Unit = ForgeUnitTypeId.General,
            Symbol = ForgeSymbolTypeId.None,
            Accuracy = 1e-6
        };
        public static ForgeFormatOptions Fixed => new ForgeFormatOptions
        {
            Data = ForgeDataTypeId.Number,
            Unit = ForgeUnitTypeId.Fixed,
            Symbol = ForgeSymbolTypeId.None,
            Accuracy = 1e-6
        };
    }

    /// <summary>
    /// Forge Format Options extension
    /// </summary>
    public static class ForgeFormatOptionsExtension
    {
        public static ForgeFormatOptions SetAccuracy(this ForgeFormatOptions options, double accuracy)
        {
            if (options != null)
                options.Accuracy = accuracy;
            return options;
        }

        /// <summary>
        /// Sets an index on <see cref="FormatOptionsExtension.GetValidForgeUnitTypes(ForgeDataType)"/> and also sets a valid symbol with <see cref="SetForgeSymbolType(ForgeFormatOptions, int)"/>
        /// </summary>
        /// <param name="options"></param>
        /// <param name="index">Set the index</param>
        public static ForgeFormatOptions SetForgeUnitType(this ForgeFormatOptions options, int index = 0)
        {
            if (options == null) return null;
            var validForgeUnitTypes = FormatOptionsExtension.GetValidForgeUnitTypes(options.Data);
            if (validForgeUnitTypes.Count == 0)
                return options;

            // The index wraps around the list, so with three valid units an index of 4 selects the
            // unit at position 1.
            index = index % validForgeUnitTypes.Count;
            options.Unit = validForgeUnitTypes[index];
            // The current symbol is kept when it is still valid for the new unit; otherwise the
            // first valid symbol is chosen.
            if (FormatOptionsExtension.IsValidForgeSymbolType(options.Unit, options.Symbol) == false)
            {
                SetForgeSymbolType(options, 0);
            }
            return options;
        }

        /// <summary>
        /// Sets an index on <see cref="FormatOptionsExtension.GetValidForgeSymbolTypes(ForgeUnitType)"/>
        /// </summary>
        /// <param name="options"></param>
        /// <param name="index">Set the index</param>
        public static ForgeFormatOptions SetForgeSymbolType(this ForgeFormatOptions options, int index = 0)
        {
            if (options == null) return null;
            var validForgeSymbolTypes = FormatOptionsExtension.GetValidForgeSymbolTypes(options.Unit);
            if (validForgeSymbolTypes.Count == 0)
                return options;

            // Wraps the same way as the unit index, so index 5 on a list of two symbols selects
            // position 1.
            index = index % validForgeSymbolTypes.Count;
            options.Symbol = validForgeSymbolTypes[index];
            return options;
        }

        /// <summary>
        /// Clone the <paramref name="options"/>.
        /// </summary>
        public static ForgeFormatOptions Clone(this ForgeFormatOptions options)
        {
            // Copies the four values into a new instance, so setters and extension calls on the
            // copy leave the source unchanged.
            if (options == null) return null;
            return new ForgeFormatOptions
            {
                Data = options.Data,
                Unit = options.Unit,
                Symbol = options.Symbol,
                Accuracy = options.Accuracy
            };
        }
    }
}

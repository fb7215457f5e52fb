using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Valid units and symbols of a <see cref="ForgeDataType"/>, and the <see cref="ForgeFormatOptions"/> of <see cref="Units"/>.
    /// </summary>
    public static class FormatOptionsExtension
    {
        /// <summary>
        /// Gets the <see cref="ForgeFormatOptions"/> that the <paramref name="units"/> use for the <paramref name="dataType"/>.
        /// </summary>
        public static ForgeFormatOptions GetForgeFormatOptions(this Units units, ForgeDataType dataType)
        {
            var formatOptions = units.GetFormatOptions(dataType);
            return new ForgeFormatOptions
            {
                Data = dataType,
                Unit = formatOptions.GetUnitTypeId(),
                Symbol = formatOptions.GetSymbolTypeId(),
                Accuracy = formatOptions.Accuracy
            };
        }

        /// <summary>
        /// Gets the units valid for the <paramref name="dataType"/>.
        /// </summary>
        public static IList<ForgeUnitType> GetValidForgeUnitTypes(ForgeDataType dataType)
        {
            return UnitUtils.GetValidUnits(dataType).Select(e => (ForgeUnitType)e).ToList();
        }

        /// <summary>
        /// Gets the symbols valid for the <paramref name="unitType"/> (the first is no symbol).
        /// </summary>
        public static IList<ForgeSymbolType> GetValidForgeSymbolTypes(ForgeUnitType unitType)
        {
            return FormatOptions.GetValidSymbols(unitType).Select(e => (ForgeSymbolType)e).ToList();
        }

        /// <summary>
        /// Is the <paramref name="symbolType"/> valid for the <paramref name="unitType"/>.
        /// </summary>
        public static bool IsValidForgeSymbolType(ForgeUnitType unitType, ForgeSymbolType symbolType)
        {
            return GetValidForgeSymbolTypes(unitType).Contains(symbolType);
        }
    }
}

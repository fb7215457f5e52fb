using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// DocumentExtension
    /// </summary>
    public static class DocumentExtension
    {
        /// <summary>
        /// Gets the units convert to internal from the <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ConvertToInternalUnits(this Document document, Definition definition, double value)
        {
            // The unit comes from the document's project units for this data type, so the result
            // depends on project settings and not on the definition alone.
            var units = document.GetUnits();
            var dataType = definition.GetDataType();
            var unitType = units.GetFormatOptions(dataType).GetUnitTypeId();
            return UnitUtils.ConvertToInternalUnits(value, unitType);
        }

        /// <summary>
        /// Gets the units convert from internal to the <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ConvertFromInternalUnits(this Document document, Definition definition, double value)
        {
            var units = document.GetUnits();
            var dataType = definition.GetDataType();
            var unitType = units.GetFormatOptions(dataType).GetUnitTypeId();
            // Converts from Revit's internal units to the project's display unit for this data
            // type.
            return UnitUtils.ConvertFromInternalUnits(value, unitType);
        }

        /// <summary>
        /// Get units convert factor from the <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
        public static double GetUnitsConvertFactor(this Document document, Definition definition)
        {
            // This is display units per internal unit. Internal length is feet, so a project in
            // millimetres gives 304.8.
            return document.ConvertFromInternalUnits(definition, 1.0);
        }

        /// <summary>
        /// Get units label from the <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
        public static string GetUnitsConvertLabel(this Document document, Definition definition)
        {
            var units = document.GetUnits();
            // Any exception while resolving the data type or the symbol is swallowed, and an empty
            // label is returned.
            try
            {
                var dataType = definition.GetDataType();
                return LabelUtils.GetLabelForSymbol(units.GetFormatOptions(dataType).GetSymbolTypeId());
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Get units convert value from string input and <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <param name="input"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetUnitsConvertTryParse(this Document document, Definition definition, string input, out double value)
        {
            // Parsing follows the document's units, so the same text can give different values in
            // different projects.
            return UnitsExtension.TryParse(document.GetUnits(), definition.GetForgeDataType(), input, out value);
        }

        /// <summary>
        /// Get units value in string from the <paramref name="definition"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="definition"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetUnitsConvertFormat(this Document document, Definition definition, double value)
        {
            return UnitsExtension.Format(document.GetUnits(), definition.GetForgeDataType(), value);
        }
    }
}

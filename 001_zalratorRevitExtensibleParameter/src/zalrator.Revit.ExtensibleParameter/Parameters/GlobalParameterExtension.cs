using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Typed value of a <see cref="GlobalParameter"/>.
    /// </summary>
    public static class GlobalParameterExtension
    {
        /// <summary>
        /// Sets the <paramref name="value"/> as the kind of value the <paramref name="globalParameter"/> holds
        /// (a <see cref="bool"/> as 1 or 0, a <see cref="string"/> of a double read in the document units). A null value is ignored.
        /// </summary>
        public static void SetValue<T>(this GlobalParameter globalParameter, T value)
        {
            object data = value;
            if (data is null) return;
            if (data is bool boolean) data = boolean ? 1 : 0;
            if (data is Element element) data = element.Id;

            switch (globalParameter.GetValue())
            {
                case IntegerParameterValue _:
                    globalParameter.SetValue(new IntegerParameterValue(Convert.ToInt32(data, CultureInfo.InvariantCulture)));
                    break;
                case DoubleParameterValue _:
                    globalParameter.SetValue(new DoubleParameterValue(ToDouble(globalParameter, data)));
                    break;
                case StringParameterValue _:
                    globalParameter.SetValue(new StringParameterValue(Convert.ToString(data, CultureInfo.InvariantCulture)));
                    break;
                case ElementIdParameterValue _:
                    globalParameter.SetValue(new ElementIdParameterValue((ElementId)data));
                    break;
            }
        }

        /// <summary>
        /// Gets the value as shown to the user (a double in the document units).
        /// </summary>
        public static string AsValueString(this GlobalParameter globalParameter)
        {
            switch (globalParameter.GetValue())
            {
                case IntegerParameterValue integer:
                    return integer.Value.ToString(CultureInfo.InvariantCulture);
                case DoubleParameterValue number:
                    return UnitFormatUtils.Format(globalParameter.Document.GetUnits(), globalParameter.GetDefinition().GetDataType(), number.Value, false);
                case StringParameterValue text:
                    return text.Value;
                case ElementIdParameterValue elementId:
                    return globalParameter.Document.GetElement(elementId.Value)?.Name;
            }
            return null;
        }

        static double ToDouble(GlobalParameter globalParameter, object data)
        {
            if (data is string text)
            {
                if (UnitFormatUtils.TryParse(globalParameter.Document.GetUnits(), globalParameter.GetDefinition().GetDataType(), text, out var value))
                    return value;
                throw new FormatException($"\"{text}\" is not a value of {globalParameter.Name}.");
            }
            return Convert.ToDouble(data, CultureInfo.InvariantCulture);
        }
    }
}

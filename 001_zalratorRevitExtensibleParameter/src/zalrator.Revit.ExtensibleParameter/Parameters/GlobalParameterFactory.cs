using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Reads and writes the value of a <see cref="GlobalParameter"/> as <typeparamref name="T"/>.
    /// </summary>
    public class GlobalParameterFactory<T>
    {
        private readonly GlobalParameter globalParameter;

        public GlobalParameterFactory(GlobalParameter globalParameter)
        {
            this.globalParameter = globalParameter ?? throw new ArgumentNullException(nameof(globalParameter));
        }

        /// <summary>
        /// Gets the value as <typeparamref name="T"/>.
        /// </summary>
        public T GetValue()
        {
            object value;
            switch (globalParameter.GetValue())
            {
                case IntegerParameterValue integer: value = integer.Value; break;
                case DoubleParameterValue number: value = typeof(T) == typeof(string) ? UnitFormatUtils.Format(globalParameter.Document.GetUnits(), globalParameter.GetDefinition().GetDataType(), number.Value, false) : (object)number.Value; break;
                case StringParameterValue text: value = text.Value; break;
                case ElementIdParameterValue elementId: value = elementId.Value; break;
                default: return default;
            }
            if (value is T typed) return typed;
            if (typeof(T) == typeof(bool)) return (T)(object)(Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the <paramref name="value"/>.
        /// </summary>
        public void SetValue(T value)
        {
            globalParameter.SetValue(value);
        }
    }
}

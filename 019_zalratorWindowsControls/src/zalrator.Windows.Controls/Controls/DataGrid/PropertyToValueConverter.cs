using System;
using System.Globalization;
using System.Windows.Data;
using zalrator.Windows.Controls.ComponentModel;
using zalrator.Windows.Controls.Extensions;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// The text of a value: an enum value gives its localized name, an object with the property named by the
    /// parameter gives that property (the name the paste looks for), any other value itself.
    /// </summary>
    public class PropertyToValueConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return null;

            if (value is Enum)
                return value.GetType().GetTypeLocalization()[value]?.Name ?? value.ToString();

            if (parameter is string property && PropertyExtension.GetType(value, property) != null)
                return PropertyExtension.GetValue(value, property);

            return value;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

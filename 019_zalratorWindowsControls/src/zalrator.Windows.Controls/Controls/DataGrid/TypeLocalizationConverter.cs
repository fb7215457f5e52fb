using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using zalrator.Windows.Controls.ComponentModel;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// The visible localized values of the type of an enum value (the items of its ComboBox).
    /// </summary>
    public class TypeLocalizationConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
                return value.GetType().GetTypeLocalization().GetVisibleValues().ToList();
            return null;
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

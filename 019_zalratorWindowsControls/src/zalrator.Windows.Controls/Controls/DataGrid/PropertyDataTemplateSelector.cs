using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using zalrator.Windows.Data;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// Chooses the template of a <see cref="IPropertyData"/> cell by the type of its value.
    /// </summary>
    public class PropertyDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// TextTemplate
        /// </summary>
        public DataTemplate TextTemplate { get; set; }

        /// <summary>
        /// BooleanTemplate
        /// </summary>
        public DataTemplate BooleanTemplate { get; set; }

        /// <summary>
        /// EnumTemplate
        /// </summary>
        public DataTemplate EnumTemplate { get; set; }

        /// <summary>
        /// ColorTemplate
        /// </summary>
        public DataTemplate ColorTemplate { get; set; }

        /// <summary>
        /// CollectionTemplate (for <see cref="IPropertyDataCollection"/>)
        /// </summary>
        public DataTemplate CollectionTemplate { get; set; }

        /// <summary>
        /// SelectTemplate
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IPropertyDataCollection)
                return CollectionTemplate;

            if (item is IPropertyData propertyData && propertyData.Value != null)
            {
                var type = propertyData.GetValueType();
                if (type == typeof(bool)) return BooleanTemplate;
                if (type.IsEnum) return EnumTemplate;
                if (type == typeof(Color)) return ColorTemplate;
            }

            return TextTemplate;
        }
    }
}

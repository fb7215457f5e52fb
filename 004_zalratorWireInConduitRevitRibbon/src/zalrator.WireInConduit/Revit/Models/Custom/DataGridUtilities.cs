using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace zalrator.WireInConduit.Revit.Models.Custom.Utilities
{
    /// <summary>
    /// Columns of the DataGridTable for the properties a plain column cannot show
    /// </summary>
    public class DataGridUtilities
    {
        /// <summary>
        /// Column of a property of type object: its value as text
        /// </summary>
        public DataGridColumn NewColumnValue(string propertyName)
        {
            return new DataGridTextColumn { Binding = new Binding(propertyName) };
        }

        /// <summary>
        /// Column of a property chosen from the list of the row's plural property (WireType from WireTypes), shown by displayMemberPath
        /// </summary>
        public DataGridColumn NewColumnComboBox(string propertyName, string displayMemberPath)
        {
            var itemsSource = new Setter(ItemsControl.ItemsSourceProperty, new Binding(propertyName + "s"));
            var elementStyle = new Style(typeof(ComboBox));
            elementStyle.Setters.Add(itemsSource);
            var editingElementStyle = new Style(typeof(ComboBox));
            editingElementStyle.Setters.Add(new Setter(ItemsControl.ItemsSourceProperty, new Binding(propertyName + "s")));
            return new DataGridComboBoxColumn
            {
                SelectedItemBinding = new Binding(propertyName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
                DisplayMemberPath = displayMemberPath,
                ElementStyle = elementStyle,
                EditingElementStyle = editingElementStyle,
            };
        }
    }
}

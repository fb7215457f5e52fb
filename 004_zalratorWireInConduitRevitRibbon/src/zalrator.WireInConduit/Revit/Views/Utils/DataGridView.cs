using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views.Utils
{
    /// <summary>
    /// Window listing items in a read-only grid; a key pressed or a double click reports the selected items
    /// </summary>
    public class DataGridView : Window
    {
        public event Action<Key, IList> KeyPressItems;
        public event Action<IList> MouseDoubleClickItems;

        public DataGridView(IEnumerable items, string title)
        {
            Title = title;
            Width = 600;
            Height = 500;
            var dataGrid = new DataGrid { ItemsSource = items, IsReadOnly = true, AutoGenerateColumns = true };
            dataGrid.PreviewKeyDown += (s, e) =>
            {
                KeyPressItems?.Invoke(e.Key, dataGrid.SelectedItems);
                e.Handled = e.Key == Key.Space;
            };
            dataGrid.MouseDoubleClick += (s, e) => MouseDoubleClickItems?.Invoke(dataGrid.SelectedItems);
            Content = dataGrid;
        }
    }
}

using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace zalrator.WireInConduit.Revit.Views.Utils
{
    /// <summary>
    /// Modeless window listing items; <see cref="Selections"/> follows the items selected in the list
    /// </summary>
    public class ListBoxView : Window
    {
        public ObservableCollection<object> Selections { get; } = new ObservableCollection<object>();

        public ListBoxView(IEnumerable items, string title)
        {
            Title = title;
            Width = 400;
            Height = 500;
            var listBox = new ListBox { ItemsSource = items, SelectionMode = SelectionMode.Extended };
            listBox.SelectionChanged += (s, e) =>
            {
                foreach (var item in e.RemovedItems)
                    Selections.Remove(item);
                foreach (var item in e.AddedItems)
                    Selections.Add(item);
            };
            Content = listBox;
        }
    }
}

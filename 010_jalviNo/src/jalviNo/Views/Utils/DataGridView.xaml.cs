using System.Collections;
using System.Windows;

namespace jalviNo.Views.Utils
{
    /// <summary>
    /// DataGridView: a window that lists the items' public properties in a grid.
    /// </summary>
    public partial class DataGridView : Window
    {
        public DataGridView(string title, IEnumerable items)
        {
            InitializeComponent();
            Title = title;
            DataContext = items;
        }
    }
}

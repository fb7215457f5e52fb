using System.Windows;

namespace zalrator.CircuitName.Revit.Views
{
    public partial class CircuitNameView : Window
    {
        public CircuitNameView()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            classification.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            panel.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            DialogResult = true;
        }
    }
}

using zalrator.AppLoader.ViewModels;
using System.Windows;

namespace zalrator.AppLoader.Views
{
    public partial class OptionsView : Window
    {
        public OptionsView(OptionsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using zalrator.AppLoader.ViewModels;
using System.Windows;

namespace zalrator.AppLoader.Views
{
    public partial class AddInManagerView : Window
    {
        public AddInManagerView(AddInManagerViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

using System.Windows;

namespace jalviNo.Views
{
    /// <summary>
    /// EasyConduitView: the window of the conduit type and size that EasyConduit connects with.
    /// </summary>
    public partial class EasyConduitView : Window
    {
        public EasyConduitView()
        {
            InitializeComponent();
        }
    }
}

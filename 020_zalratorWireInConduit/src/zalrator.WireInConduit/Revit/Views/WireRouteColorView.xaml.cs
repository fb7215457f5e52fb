/*
 * A fixed-layout window that sets its size, close handling and icon and puts images on four route
 * buttons. No click logic is defined in this code.
 */
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.Windows;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for WireRouteColorView.xaml
    /// </summary>
    public partial class WireRouteColorView : Window
    {
        public WireRouteColorView()
        {
            InitializeComponent();
            InitializeSize();
            InitializeButtons();
            this.InitializeCloseEvents();

            // The window icon comes from the project's ResourceWire resources.
            this.Icon = global::zalrator.WireInConduit.Resource.ResourceWire.zalrator.GetBitmapSource();
        }
        private void InitializeButtons()
        {
            btnRouteShow.Content = new System.Windows.Controls.Image { Source = ImageColor, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteGreen.Content = new System.Windows.Controls.Image { Source = ImageSetGreen, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteRed.Content = new System.Windows.Controls.Image { Source = ImageSetRed, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            btnRouteClear.Content = new System.Windows.Controls.Image { Source = ImageClear, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        }

        /// <summary>
        /// The minimum size equals the starting 400×440, so the window can grow but not shrink.
        /// </summary>
        private void InitializeSize()
        {
            this.Width = 400;
            this.Height = 440;
            this.MinWidth = this.Width;
            this.MinHeight = this.Height;
            this.InitializeWindow(true);
        }

        /// <summary>
        /// Relative resource URIs into the UIFrameworkRes assembly; each getter builds a new image
        /// on every access.
        /// </summary>
        ImageSource ImageColor => global::zalrator.WireInConduit.Resource.ResourceWire.Color.GetBitmapSource();
        ImageSource ImageSetGreen => BitmapExtension.GetBitmapSource("/UIFrameworkRes;component/resources/images/shortcut_assign.ico");
        ImageSource ImageSetRed => BitmapExtension.GetBitmapSource("/UIFrameworkRes;component/resources/images/shortcut_remove.ico");
        ImageSource ImageClear => BitmapExtension.GetBitmapSource("/UIFrameworkRes;component/ribbon/images/overrides_reset.ico");
    }
}

/*
 * Asks a question with a combo box of choices. The caller fills it through SetContext, shows the
 * window and reads Selected afterwards. A true result with a null Selected means the All button
 * was used.
 */
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.Linq;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for SelectView.xaml
    /// </summary>
    public partial class SelectView : Window
    {
        public object Selected { get; set; }

        public SelectView(string title, string question) => InitializeComponent(title, question);
        public SelectView() => InitializeComponent("", "");
        private void InitializeComponent(string title = "", string question = "")
        {
            InitializeComponent();
            this.InitializeWindow(true);
            this.AppIcon();

            Title = title;
            QuestionLabel.Content = question;
        }

        public void DisableAll()
        {
            // Hidden keeps the button's layout space, unlike Collapsed.
            ClearSelectionButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The list must hold at least one item, since First throws on an empty sequence. Its first
        /// item becomes both Selected and the combo box's initial choice.
        /// </summary>
        public void SetContext<T>(System.Collections.Generic.IEnumerable<T> list)
        {
            DataContext = list;
            Selected = list.First();
            ItemsComboBox.SelectedIndex = 0;
        }

        // DialogResult

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            Close(true);
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        private void ButtonAll_Click(object sender, RoutedEventArgs e)
        {
            Selected = null;
            Close(true);
        }

        /// <summary>
        /// A window that is not modal rejects DialogResult, hence the Close fallback.
        /// </summary>
        private void Close(bool dialog = true)
        {
            try
            {
                this.DialogResult = dialog;
            }
            catch
            {
                base.Close();
            }
        }

        public void AppIcon()
        {
            var appIcon = App.Icon();
            if (appIcon != null)
            {
                Icon = appIcon;
            }
        }
    }
}

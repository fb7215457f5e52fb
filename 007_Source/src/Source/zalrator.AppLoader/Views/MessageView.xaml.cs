using System.Windows;

namespace zalrator.AppLoader.Views
{
    public partial class MessageView : Window
    {
        public MessageView(string title, string text)
        {
            InitializeComponent();
            Title = title;
            this.text.Text = text;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using zalrator.AppLoader.Consoles;
using System.Windows;

namespace zalrator.AppLoader.Views
{
    public partial class ConsoleView : Window, IConsoleTraceListener
    {
        public ConsoleView()
        {
            InitializeComponent();
        }

        public void OnConsoleOutLine(string text) => AppendLine(text);
        public void OnErrorOutLine(string text) => AppendLine(text);
        public void OnDebugOutLine(string text) => AppendLine(text);

        private void AppendLine(string line)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                text.AppendText(line + "\n");
                text.ScrollToEnd();
            }));
        }
    }
}

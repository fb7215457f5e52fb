using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace zalrator.ElectricalUtils.Views
{
    /// <summary>
    /// A small window with a progress bar, shown while the actions run.
    /// </summary>
    public class ProgressBarView : IDisposable
    {
        private readonly object window;

        public ProgressBarView(string title)
        {
            window = CreateWindow(title);
        }

        private static object CreateWindow(string title)
        {
            var window = new Window
            {
                Title = title,
                Width = 400,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new ProgressBar { Height = 20, Margin = new Thickness(10) },
            };
            window.Show();
            return window;
        }

        public void Run<T>(IEnumerable<T> items, Action<T> action)
        {
            var list = items.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i]);
                Update(i + 1, list.Count);
            }
        }

        private void Update(int value, int maximum)
        {
            var window = (Window)this.window;
            var progressBar = (ProgressBar)window.Content;
            progressBar.Maximum = maximum;
            progressBar.Value = value;
            window.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        public void Dispose()
        {
            ((Window)window).Close();
        }
    }
}

/*
 * Provides a progress window that callers advance step by step with Add. The percentage is shown
 * in the title bar. The window stays hidden until more than 750 ms have passed, and it is owned by
 * the host application's main window. SetMax and AddMax reserve steps ahead of time. The closed
 * flag lets the caller detect that the user closed the window.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class UserProgressView
    {
        /// <summary>
        /// Base title without the percentage suffix. Add rebuilds Title from it on every call.
        /// </summary>
        private string titleName = "";
        private bool closed = false;
        private Stopwatch sw;
        /// <summary>
        /// Delay in milliseconds before a running task makes the window visible.
        /// </summary>
        private int swShow = 750;
        public UserProgressView(string title, string question = "")
        {
            InitializeComponent();

            this.Title = title;
            label.Content = question;
            Setup();
        }
        public UserProgressView()
        {
            InitializeComponent();

            this.Title = "Example App";
            label.Content = "";
            Setup();
        }

        private void Setup()
        {
            this.AppIcon();
            this.InitializeWindow();

            this.progressBar.Maximum = 1;
            this.progressBar.Value = 0;

            // When the question is empty, the label is collapsed so it takes up no space.
            if (label.Content.ToString() == "")
            {
                label.Visibility = System.Windows.Visibility.Collapsed;
            }

            titleName = this.Title;
            // The delay timer starts when the window is constructed, not when Add is first called.
            sw = Stopwatch.StartNew();
            this.Closed += UserProgressView_Closed;
        }

        private void InitializeWindow()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;

            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The owner is set through WindowInteropHelper because the host main window is a
            // native handle, not a WPF Window.
            new System.Windows.Interop.WindowInteropHelper(this).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }

        private void UserProgressView_Closed(object? sender, EventArgs e)
        {
            this.closed = true;
        }

        internal bool IsClosed()
        {
            return closed;
        }

        /// <summary>
        /// The new title appears only on the next Add, because that is the only place Title is
        /// rebuilt.
        /// </summary>
        public void SetTitle(string title)
        {
            this.titleName = title;
        }
        /// <summary>
        /// When a step would reach or pass Maximum, Maximum is raised to one above the new value,
        /// so the bar never shows as full. For example, with Value 3 and Maximum 4, Add(1) sets
        /// Maximum to 5 and Value to 4, and the title shows "80.00%".
        /// </summary>
        public void Add(int value = 1)
        {
            if (this.progressBar.Value + value >= this.progressBar.Maximum)
                this.progressBar.Maximum = this.progressBar.Value + value + 1;

            this.progressBar.Value += value;
            this.Title = $"{titleName} - {(100.0 * this.progressBar.Value / this.progressBar.Maximum):.00}%";

            // Restart followed by Stop leaves the stopwatch at zero and stopped. The check
            // therefore never passes again, and Show runs at most once.
            if (sw.ElapsedMilliseconds > swShow)
            {
                sw.Restart();
                sw.Stop();
                this.Show();
            }
        }
        /// <summary>
        /// Reserves value+1 units, so after value calls to Add(1) the bar reads value/(value+1).
        /// For example, SetMax(4) followed by 4 Adds shows 80%.
        /// </summary>
        public void SetMax(int value = 1)
        {
            this.progressBar.Value = 0;
            this.progressBar.Maximum = value + 1;
        }
        /// <summary>
        /// Each call adds value+1 to Maximum, which is one extra unit on top of the steps it
        /// reserves.
        /// </summary>
        public void AddMax(int value = 1)
        {
            this.progressBar.Maximum = this.progressBar.Maximum + (value + 1);
        }
        /// <summary>
        /// Any exception from Close is ignored, so this can be called whether or not the window is
        /// still open.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.Close();
            }
            catch
            {
            }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch
            {
                Close();
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        public void AppIcon()
        {
            var icon = App.Icon();
            if (icon is not null)
            {
                this.Icon = icon;
            }
        }
    }
}

/*
 * A progress window that stays hidden at first and appears only once work has run longer than a
 * short delay, with a percentage shown in its title. Callers size the bar with SetMax or AddMax
 * and call Add as steps finish. They can check IsClosed to learn whether the user closed it, and
 * call Dispose when done. The stopwatch started at construction decides when Add first shows the
 * window.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Diagnostics;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for UserProgressView.xaml
    /// </summary>
    public partial class UserProgressView : Window
    {
        private Stopwatch stopwatch;
        private string progressTitle = "";
        /// <summary>
        /// Delay in milliseconds before Add first shows the window.
        /// </summary>
        private int timeToCloseProgressForm = 750;

        public UserProgressView(string title, string question = "")
        {
            InitializeComponent();

            Title = title;
            LabelQuestion.Content = question;
            InitializeProgress();
        }

        public UserProgressView()
        {
            InitializeComponent();

            Title = "Title";
            LabelQuestion.Content = "";
            InitializeProgress();
        }

        /// <summary>
        /// InitializeProgress
        /// </summary>
        private void InitializeProgress()
        {
            AppIcon();

            InitializeWindowSettings();
            Progress.Maximum = 1;
            Progress.Value = 0;

            // The question label is collapsed when empty, so SizeToContent leaves no blank row for
            // it.
            if (LabelQuestion.Content.ToString() == "")
            {
                LabelQuestion.Visibility = Visibility.Collapsed;
            }

            // The base title is kept separately because Add rewrites Title with a percentage
            // appended.
            progressTitle = Title;
            stopwatch = Stopwatch.StartNew();

            Closed += ProgressForm_Closed;
        }

        private void InitializeWindowSettings()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;

            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Makes the host application's main window the owner, so the progress window stays
            // above it.
            new System.Windows.Interop.WindowInteropHelper(this).Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }

        // Actions

        private bool isClosed = false;
        private void ProgressForm_Closed(object sender, EventArgs e)
        {
            isClosed = true;
        }

        internal bool IsClosed()
        {
            return isClosed;
        }

        /// <summary>
        /// SetTitle: Set Progress Title
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            this.progressTitle = title;
        }

        /// <summary>
        /// Add: Add Progress Value
        /// </summary>
        /// <param name="value"></param>
        public void Add(int value = 1)
        {
            // Maximum is raised before Value changes because the bar clamps Value to Maximum.
            // Keeping Maximum one above Value also keeps the text below 100%; e.g. from the
            // initial Maximum of 1, Add(1) sets Maximum to 2 and Value to 1, giving 50%.
            if (this.Progress.Value + value >= this.Progress.Maximum)
            {
                this.Progress.Maximum = this.Progress.Value + value + 1;
            }

            this.Progress.Value += value;

            // After SetMax(10) and ten calls to Add, Value 10 over Maximum 11 shows 91%, since N0
            // rounds 90.9.
            this.Title = $"{this.progressTitle} {(100 * this.Progress.Value / this.Progress.Maximum):N0}%";

            // The first Add after the delay shows the window. Restart followed by Stop leaves the
            // stopwatch stopped at zero, so later calls never pass this check again.
            if (stopwatch.ElapsedMilliseconds > this.timeToCloseProgressForm)
            {
                stopwatch.Restart();
                stopwatch.Stop();
                this.Show();
            }
        }

        /// <summary>
        /// SetMax: Set Progress Max value and Reset
        /// </summary>
        /// <param name="value"></param>
        public void SetMax(int value = 1)
        {
            this.Progress.Value = 0;
            // The extra 1 keeps the bar short of its end when exactly value steps are added.
            this.Progress.Maximum = value + 1;
        }

        /// <summary>
        /// AddMax: add Progress Max value
        /// </summary>
        /// <param name="value"></param>
        public void AddMax(int value = 1)
        {
            this.Progress.Maximum += value + 1;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Any exception from Close is ignored, so Dispose can be called whatever state the
            // window is in.
            try
            {
                this.Close();
            }
            catch
            {
            }
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        public void AppIcon()
        {
            var appIcon = App.Icon();
            if (appIcon != null)
            {
                this.Icon = appIcon;
            }
        }
    }
}

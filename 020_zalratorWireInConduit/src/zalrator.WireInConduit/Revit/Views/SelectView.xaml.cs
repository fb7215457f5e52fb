/*
 * Shows a question with a combo box of choices and three buttons: OK, Cancel and "show", which
 * returns no specific choice. Callers fill the choices through SetContext and read Selected once
 * the dialog is closed. A true result with a null Selected comes from the "show" button.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class SelectView
    {
        public object? Selected { get; set; }
        public SelectView(string title, string question)
        {
            Setup(title, question);
        }
        public SelectView()
        {
            Setup("", "");
        }
        private void Setup(string title = "", string question = "")
        {
            InitializeComponent();

            this.InitializeWindow(true);
            this.AppIcon();
            this.Title = title;
            label.Content = question;
        }
        /// <summary>
        /// Hides the "show" button, which leaves only OK and Cancel.
        /// </summary>
        public void DisableAll()
        {
            this.btnDialogShow.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The list must not be empty, because First() is called on it. The first item becomes the
        /// preselected value and is shown at index 0.
        /// </summary>
        public void SetContext<T>(System.Collections.Generic.IEnumerable<T> list)
        {
            this.DataContext = list;
            this.Selected = list.First();
            comboBox.SelectedIndex = 0;
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            ForceClose(true);
        }

        private void btnDialogClose_Click(object sender, RoutedEventArgs e)
        {
            ForceClose(false);
        }

        /// <summary>
        /// Clears Selected but still returns true, so callers can tell this choice apart from OK by
        /// checking for null.
        /// </summary>
        private void btnDialogShow_Click(object sender, RoutedEventArgs e)
        {
            this.Selected = null;
            ForceClose(true);
        }

        /// <summary>
        /// Setting DialogResult fails on a window that was not shown modally, so Close is used as
        /// the fallback.
        /// </summary>
        private void ForceClose(bool result = true)
        {
            try
            {
                DialogResult = result;
            }
            catch
            {
                Close();
            }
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

/*
 * Shows a question dialog and passes the chosen element, or all elements, to an
 * ExternalDiagramCreate external event before closing. The dialog's view model supplies both the
 * single selected element and the full list. Each button click first raises the event if needed
 * and then closes the window with a result.
 */
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class SelectPanelView
    {       
        public ElementsViewModel ElementsViewModel { get; set; } = new ElementsViewModel();
        private ExternalDiagramCreate externalEvent = new ExternalDiagramCreate();

        public SelectPanelView(string title, string question)
        {
            Setup(title, question);
        }

        public SelectPanelView()
        {
            Setup("", "");
        }

        /// <summary>
        /// InitializeComponent has to run first because label is created by the XAML. The title and
        /// question text are then applied over the XAML defaults.
        /// </summary>
        private void Setup(string title = "", string question = "")
        {
            InitializeComponent();

            this.InitializeWindow(true);
            this.AppIcon();
            this.DataContext = ElementsViewModel;
            this.Title = title;
            label.Content = question;
        }

        /// <summary>
        /// Queues the view model's selected element on the external event and raises it. Any
        /// exception is swallowed, so the OK button still closes the dialog.
        /// </summary>
        private void Raise()
        {
            try
            {
                this.externalEvent.AddElement(this.ElementsViewModel.GetSelectedElement());
                this.externalEvent.Raise();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Does the same as Raise but queues every element from the view model, not only the
        /// selected one.
        /// </summary>
        private void RaiseAll()
        {
            try
            {
                this.externalEvent.AddElements(this.ElementsViewModel.GetElements());
                this.externalEvent.Raise();
            }
            catch
            {
            }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            Raise();
            ForceClose(true);
        }

        private void btnDialogClose_Click(object sender, RoutedEventArgs e)
        {
            ForceClose(false);
        }

        private void btnDialogShow_Click(object sender, RoutedEventArgs e)
        {
            RaiseAll();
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

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When App.Icon() returns null, the window keeps the icon it already has.
        /// </summary>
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

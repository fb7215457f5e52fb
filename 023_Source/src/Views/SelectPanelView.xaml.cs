/*
 * Asks a yes/no/all question and, depending on the button, queues on an external diagram-creation
 * event either the view model's selected element or all of its elements, then closes. The same
 * view model instance is the DataContext, so the items the XAML shows and selects are the ones
 * that get queued.
 */
using zalrator.Revit.UI;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for SelectPanelView.xaml
    /// </summary>
    public partial class SelectPanelView : Window
    {
        public ElementsViewModel ElementsViewModel { get; set; } = new ElementsViewModel();
        /// <summary>
        /// One event object per window: elements are added to it first and only then is it raised,
        /// so the click handler hands the work off.
        /// </summary>
        private ExternalDiagramCreate externalDiagramCreate = new ExternalDiagramCreate();

        public SelectPanelView(string title, string question) => InitializeComponent(title, question);

        public SelectPanelView() => InitializeComponent("", "");

        private void InitializeComponent(string title = "", string question = "")
        {
            InitializeComponent();
            this.InitializeWindow(true);
            this.AppIcon();
            this.DataContext = ElementsViewModel;
            this.Title = title;
            QuestionLabel.Content = question;
        }

        # region Create
        private void DiagramCreate()
        {
            // Any exception from reading the selection or raising the event is swallowed, and the
            // button handler still closes the window with a true result.
            try
            {
                externalDiagramCreate.AddElement(ElementsViewModel.GetSelectedElement());
                externalDiagramCreate.Raise();
            }
            catch
            {
            }
        }
        private void DiagramCreateAll()
        {
            try
            {
                externalDiagramCreate.AddElements(ElementsViewModel.GetElements());
                externalDiagramCreate.Raise();
            }
            catch
            {
            }
        }
        #endregion

        # region Base

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            DiagramCreate();
            Close(true);
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        private void ButtonAll_Click(object sender, RoutedEventArgs e)
        {
            DiagramCreateAll();
            Close(true);
        }

        /// <summary>
        /// Falls back to Close when DialogResult cannot be set because the window is not modal.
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

        private void Window_Loaded(object sender, EventArgs e)
        {
        }

        public void AppIcon()
        {
            var appIcon = App.Icon();
            if (appIcon != null)
            {
                Icon = appIcon;
            }
        }

        # endregion
    }
}

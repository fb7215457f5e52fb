/*
 * Hosts a resizable grid window for editing wire types held in a WireTypeViewModel. The
 * constructor sets size limits, the shared window settings, the key and button handlers, and the
 * icon. SetWireViewModel must then be called to bind the model, add the grid headers, set the
 * title, and hand the same model to ExternalWireType. Apply ends the dialog and raises
 * ExternalWireType, while Cancel and Escape only close it.
 */
using zalrator.Revit.UI;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.RibbonControl;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class WireConfigurationView : Window
    {
        /// <summary>
        /// Null until SetWireViewModel runs.
        /// </summary>
        public WireTypeViewModel WireViewModel { get; set; }
        public ExternalWireType ExternalWireType = new ExternalWireType();

        public void SetWireViewModel(WireTypeViewModel model)
        {
            this.WireViewModel = model;

            DataContext = WireViewModel;

            WireTypeGrid.Headers.AddRange(WireTypeModelDescription.Headers());
            // ExternalWireType gets the same model instance the grid edits, so the raise in
            // Window_Ok sees the user's changes.
            ExternalWireType.WireTypes = WireViewModel;

            Title = WireTypeModelDescription.Title();
        }

        public WireConfigurationView()
        {
            InitializeComponent();
            InitializeWindow();
            Events();
            AppIcon();
        }

        private void InitializeWindow()
        {
            // Starts at 1200 by 600 and can shrink to half of that in each direction.
            Width = 1200;
            Height = 600;
            MinWidth = 600;
            MinHeight = 300;

            Extensions.WindowExtensions.InitializeWindow(this, true);
            PreviewKeyDown += new KeyEventHandler(HandleEnter);
            Closing += WireConfigurationView_Closing;
        }

        private void WireConfigurationView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Events()
        {
            ApplyButton.Click += Window_Ok;
            CancelButton.Click += Window_Close;
        }

        private void Window_Close(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch
            {
                this.Close();
            }
        }

        private void Window_Ok(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws when the window was not opened as a dialog, in which case the catch
                // closes it directly.
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
            // Runs after the window has begun closing, whichever branch of the try was taken.
            ExternalWireType.Raise();
        }

        private void HandleEnter(Object sender, KeyEventArgs e)
        {
            // A single Escape closes the window without setting DialogResult and without raising
            // ExternalWireType.
            if (e.Key == Key.Escape)
            { this.Close(); }
        }

        public void AppIcon()
        {
            var image = App.Icon();
            if (image is not null)
            {
                Icon = image;
            }
        }
    }
}

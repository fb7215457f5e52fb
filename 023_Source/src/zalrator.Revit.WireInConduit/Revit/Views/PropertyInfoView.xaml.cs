/*
 * A dialog that lists property data items in an observable collection, titled from the caller or
 * the string table, and ends with a true or false dialog result from OK or Cancel.
 */
using zalrator.WireInConduit.Revit.Views.Extensions;
using zalrator.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class PropertyInfoView : Window
    {
        /// <summary>
        /// Filled in the constructor before InitializeComponent, so the items are present when the
        /// view binds to the collection.
        /// </summary>
        public ObservableCollection<IPropertyData> PropertyInfos { get; set; } = new ObservableCollection<IPropertyData>();

        public PropertyInfoView(string title = null, IList<IPropertyData> propertyDatas = null)
        {
            // A null title falls back to the string-table text, while an empty string is kept as
            // given.
            this.Title = title ?? global::Resources.StringTable.Text255();
            // A null list leaves the collection empty instead of failing.
            if (propertyDatas != null)
            {
                foreach (IPropertyData propertyData in propertyDatas)
                {
                    this.PropertyInfos.Add(propertyData);
                }
            }
            InitializeComponent();
            OnInitialized();
            OnInitializedEvents();
            this.Icon = global::zalrator.Revit.UI.BitmapExtension.GetBitmapSource(global::Resources.StringTable.Text205());
        }
        private void OnInitialized()
        {
            this.Width = 400;
            this.Height = 440;
            // The minimum size is copied from the opening size, so the window cannot shrink below
            // 400 by 440.
            this.MinWidth = this.Width;
            this.MinHeight = this.Height;

            this.InitializeWindow(true);
            this.InitializeCloseEvents();
        }

        private void OnInitializedEvents()
        {
            this.OkButton.Click += ButtonOk_Click;
            this.CancelButton.Click += ButtonNo_Click;
        }
        private void ButtonNo_Click(object sender, RoutedEventArgs e)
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
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // WPF throws when DialogResult is set on a window not shown modally; the catch
                // then closes the window directly.
                this.DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }
    }
}

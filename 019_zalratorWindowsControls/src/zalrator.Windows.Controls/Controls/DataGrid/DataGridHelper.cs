/*
 * Attached properties that let XAML turn any DataGrid into a property grid. Setting
 * UsePropertyGrid to true calls Initialize on the grid's DataGridInterface, or on the shared
 * PropertyGridInterface.Instance when none is attached. Setting it back to false calls Dispose
 * through the same lookup. Assigning a DataGridInterface re-runs that switch so the new interface
 * takes over.
 */
using zalrator.Windows.Controls.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// DataGridHelper
    /// </summary>
    public class DataGridHelper
    {
        #region DataGridInterface

        /// <summary>
        /// DataGridInterfaceProperty
        /// </summary>
        public static readonly DependencyProperty DataGridInterfaceProperty =
            DependencyProperty.RegisterAttached("DataGridInterface", typeof(IDataGridInterface), typeof(DataGridHelper), new PropertyMetadata(OnDataGridInterfaceChanged));

        /// <summary>
        /// Get the DataGridInterfaceProperty value.
        /// </summary>
        public static IDataGridInterface GetDataGridInterface(DataGrid dataGrid)
        {
            return (IDataGridInterface)dataGrid.GetValue(DataGridInterfaceProperty);
        }
        /// <summary>
        /// Set the DataGridInterfaceProperty value.
        /// </summary>
        public static void SetDataGridInterface(DataGrid dataGrid, IDataGridInterface value)
        {
            dataGrid.SetValue(DataGridInterfaceProperty, value);
        }
        /// <summary>
        /// When this runs, the property already holds the new interface, so both steps below
        /// resolve to it. If UsePropertyGrid was false, the false step is no change and raises
        /// nothing, leaving only Initialize. So attaching an interface also switches the property
        /// grid on.
        /// </summary>
        private static void OnDataGridInterfaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                SetUsePropertyGrid(dataGrid, false);
                SetUsePropertyGrid(dataGrid, true);
            }
        }

        #endregion

        #region UsePropertyGrid

        /// <summary>
        /// UsePropertyGridProperty
        /// </summary>
        public static readonly DependencyProperty UsePropertyGridProperty =
            DependencyProperty.RegisterAttached("UsePropertyGrid", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(OnUsePropertyGridChanged));

        /// <summary>
        /// Get the UsePropertyGridProperty value.
        /// </summary>
        public static bool GetUsePropertyGrid(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(UsePropertyGridProperty);
        }
        /// <summary>
        /// Set the UsePropertyGridProperty value.
        /// </summary>
        public static void SetUsePropertyGrid(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(UsePropertyGridProperty, value);
        }
        private static void OnUsePropertyGridChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var value = (bool)e.NewValue;

            if (sender is DataGrid dataGrid)
            {
                // A null DataGridInterface falls back to the shared default instance, so header
                // names set on PropertyGridInterface.Instance apply to every grid without its own
                // interface.
                var _interface = GetDataGridInterface(dataGrid) ?? PropertyGridInterface.Instance;
                if (value == true)
                {
                    _interface.Initialize(dataGrid);
                }
                else
                {
                    _interface.Dispose(dataGrid);
                }
            }
        }

        #endregion
    }
}

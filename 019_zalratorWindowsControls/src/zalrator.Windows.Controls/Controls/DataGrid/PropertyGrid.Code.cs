/*
 * DataGrid subclass that shows items as a name/value grid. The constructor loads the XAML part of
 * the class first. It then applies the grid settings that PropertyGridInterface also uses: cell
 * selection, 24-pixel rows, no user-added rows or sorting, copy/paste handlers, and a row tooltip
 * bound to the path in ToolTipRow. ToolTipRow and CopyPasteEventEnabled react to later changes.
 * ValueHeader, NameHeader and NameBinding have no callbacks here and only store strings with
 * defaults "Value", "Name" and "Name".
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using zalrator.Windows.Controls.Extensions;

namespace zalrator.Windows.Controls
{
    /// <summary>
    /// PropertyGrid
    /// </summary>
    public partial class PropertyGrid : DataGrid
    {
        #region Properties

        /// <summary>
        /// ValueHeader
        /// </summary>
        public static readonly DependencyProperty ValueHeaderProperty =
            DependencyProperty.Register(nameof(ValueHeader), typeof(string), typeof(PropertyGrid), new PropertyMetadata("Value"));

        /// <summary>
        /// ValueHeader
        /// </summary>
        public string ValueHeader
        {
            get => (string)GetValue(ValueHeaderProperty);
            set => SetValue(ValueHeaderProperty, value);
        }

        /// <summary>
        /// NameHeader
        /// </summary>
        public static readonly DependencyProperty NameHeaderProperty =
            DependencyProperty.Register(nameof(NameHeader), typeof(string), typeof(PropertyGrid), new PropertyMetadata("Name"));

        /// <summary>
        /// NameHeader
        /// </summary>
        public string NameHeader
        {
            get => (string)GetValue(NameHeaderProperty);
            set => SetValue(NameHeaderProperty, value);
        }

        /// <summary>
        /// NameBinding
        /// </summary>
        public static readonly DependencyProperty NameBindingProperty =
            DependencyProperty.Register(nameof(NameBinding), typeof(string), typeof(PropertyGrid), new PropertyMetadata("Name"));

        /// <summary>
        /// NameBinding
        /// </summary>
        public string NameBinding
        {
            get => (string)GetValue(NameBindingProperty);
            set => SetValue(NameBindingProperty, value);
        }
        /// <summary>
        /// ToolTipRow
        /// </summary>
        public static readonly DependencyProperty ToolTipRowProperty =
            DependencyProperty.Register(nameof(ToolTipRow), typeof(string), typeof(PropertyGrid), new PropertyMetadata("ToolTip", OnToolTipRowChanged));

        /// <summary>
        /// ToolTipRow
        /// </summary>
        public string ToolTipRow
        {
            get => (string)GetValue(ToolTipRowProperty);
            set => SetValue(ToolTipRowProperty, value);
        }
        /// <summary>
        /// Replaces RowStyle with a fresh style, so any other setters or BasedOn on the previous
        /// row style are lost. The tooltip binds each row's item at the path named by the new
        /// ToolTipRow value.
        /// </summary>
        static void OnToolTipRowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is PropertyGrid propertyGrid)
            {
                var rowStyle = new Style(typeof(DataGridRow));
                rowStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding(propertyGrid.ToolTipRow)));
                propertyGrid.RowStyle = rowStyle;
            }
        }

        /// <summary>
        /// CopyPasteEventEnabled
        /// </summary>
        public static readonly DependencyProperty CopyPasteEventEnabledProperty =
            DependencyProperty.Register(nameof(CopyPasteEventEnabled), typeof(bool), typeof(PropertyGrid),
                new FrameworkPropertyMetadata(true, OnCopyPasteEventEnabledChanged));

        /// <summary>
        /// CopyPasteEventEnabled
        /// </summary>
        public bool CopyPasteEventEnabled
        {
            get => (bool)GetValue(CopyPasteEventEnabledProperty);
            set => SetValue(CopyPasteEventEnabledProperty, value);
        }
        /// <summary>
        /// The default value true does not raise this callback, which is why the constructor
        /// registers the handlers itself. Setting the property to false later unregisters them.
        /// </summary>
        static void OnCopyPasteEventEnabledChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (sender is PropertyGrid propertyGrid)
            {
                if (propertyGrid.CopyPasteEventEnabled)
                    propertyGrid.RegisterLoadedCopyPasteEvents();
                else
                    propertyGrid.UnregisterLoadedCopyPasteEvents();
            }
        }
        #endregion

        /// <summary>
        /// PropertyGrid
        /// </summary>
        public PropertyGrid()
        {
            // InitializeComponent runs first so values set in the XAML are in place before the
            // checks below read and override them.
            InitializeComponent();
            InitializePropertyGrid();
        }
        
        private void InitializePropertyGrid()
        {
            // Only an opaque black brush, whose string form is "#FF000000", is swapped for black
            // at alpha 32, about 12.5% opacity. Any other brush is kept.
            if (HorizontalGridLinesBrush.ToString().Equals("#FF000000"))
                HorizontalGridLinesBrush = new SolidColorBrush(Color.FromArgb(32, 000, 000, 000));

            if (VerticalGridLinesBrush.ToString().Equals("#FF000000"))
                VerticalGridLinesBrush = new SolidColorBrush(Color.FromArgb(32, 000, 000, 000));

            SelectionMode = DataGridSelectionMode.Extended;
            SelectionUnit = DataGridSelectionUnit.Cell;

            CanUserAddRows = false;
            CanUserReorderColumns = true;
            CanUserResizeColumns = true;
            CanUserSortColumns = false;
            CanUserResizeRows = false;

            AutoGenerateColumns = false;

            HeadersVisibility = DataGridHeadersVisibility.Column;
            ColumnHeaderHeight = 24;
            RowHeight = 24;

            this.RegisterLoadedCopyPasteEvents();

            // This reaches only columns already present after InitializeComponent; columns added
            // later keep their own width.
            var m_Columns = this.Columns.AsParallel();
            foreach (var column in m_Columns)
            {
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }

            // This style has no BasedOn, so an implicit DataGridRow style is not inherited. The
            // tooltip binds to the current ToolTipRow path.
            RowStyle = new Style(typeof(DataGridRow));
            RowStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding(ToolTipRow)));
        }
    }
}

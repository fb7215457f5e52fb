/*
 * Drives the single dimension window. The static ViewModel instance creates MainView on demand,
 * binds itself as its DataContext and fills DimensionItems with the types returned by
 * RevitTaskDimension, sorted by name. It then runs the horizontal or vertical command for the
 * chosen type. The window reference is cleared on close, so the next Show builds a new window,
 * while this view model and its WindowLocation keep their state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI;
using zalrator.SuperDimension.Controllers;
using zalrator.SuperDimension.Models;
using zalrator.SuperDimension.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace zalrator.SuperDimension.ViewModels
{
    /// <summary>
    /// MainViewModel
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        /// <summary>
        /// DimensionSelected
        /// </summary>
        public DimensionTypeModel DimensionSelected { get => dimensionSelected; set => dimensionSelected = value; }
        private DimensionTypeModel dimensionSelected;

        /// <summary>
        /// CommandVertical
        /// </summary>
        public IAsyncRelayCommand CommandVertical => new AsyncRelayCommand<DimensionTypeModel>(ExecuteVertical);
        /// <summary>
        /// CommandHorizontal
        /// </summary>
        public IAsyncRelayCommand CommandHorizontal => new AsyncRelayCommand<DimensionTypeModel>(ExecuteHorizontal);

        /// <summary>
        /// IconHorizontal
        /// </summary>
        public BitmapSource IconHorizontal { get; } = BitmapExtension.GetBitmapSource("Resources/Icons/dimension-horizontal.png");
        /// <summary>
        /// IconVertical
        /// </summary>
        public BitmapSource IconVertical { get; } = BitmapExtension.GetBitmapSource("Resources/Icons/dimension-vertical.png");

        /// <summary>
        /// DimensionItems
        /// </summary>
        public ObservableCollection<DimensionTypeModel> DimensionItems { get; } = new ObservableCollection<DimensionTypeModel>();

        /// <summary>
        /// Shared across windows, so a reopened window returns to where the last one closed.
        /// </summary>
        private WindowLocation WindowLocation = new WindowLocation();
        private string title = Api.AppVersion;

        /// <summary>
        /// MainViewModel
        /// </summary>
        public MainViewModel()
        {
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title => title;

        /// <summary>
        /// Window
        /// </summary>
        public MainView Window { get => window; set => window = value; }
        private MainView window;

        /// <summary>
        /// ViewModel
        /// </summary>
        public static MainViewModel ViewModel = new MainViewModel();

        /// <summary>
        /// Show
        /// </summary>
        public void Show()
        {
            try
            {
                // A window is built only when none is open; a second Show just brings the existing
                // one forward.
                if (Window is null)
                {
                    Window = new MainView();

                    WindowLocation.Record(Window);

                    Window.DataContext = this;
                    // Clearing the reference lets the next Show create a fresh window, because a
                    // closed WPF window cannot be shown again.
                    Window.Closed += (s, e) => Window = null;
                    // Initialize is not awaited, so the window appears before the list is filled,
                    // and errors from Initialize do not reach this catch.
                    Initialize();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // If construction failed, Window is null and nothing is shown.
            Window?.Show();
            Window?.Activate();
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            Window?.Close();
        }

        private async void Window_SourceInitialized(object sender, EventArgs e)
        {
            await Initialize();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public async Task Initialize()
        {
            // Does nothing without an open window.
            if (Window is null) return;

            var dimensions = await RevitTaskDimension.SelectDimensionTypes();

            DimensionItems.Clear();
            foreach (var dimension in dimensions)
                DimensionItems.Add(new DimensionTypeModel(dimension));

            // Reorders in place through Move, so bound list items are moved rather than replaced.
            DimensionItems.OrderBy(dimension => dimension.Name);

            // Selects the first type by name, or null when the list is empty.
            DimensionSelected = DimensionItems.FirstOrDefault();

            // With no dimension types the window closes itself.
            if (DimensionItems.Count == 0)
                Close();
        }

        private async Task ExecuteHorizontal(DimensionTypeModel dimensionTypeModel)
        {
            // The 5 ms asynchronous delay returns control to the caller before the type is set and
            // the command runs.
            await Task.Delay(5);
            RevitTaskDimension.SetDimensionType(dimensionTypeModel);
            bool success = await RevitTaskDimension.ExecuteHorizontal();
            // A failed run closes the window; after a successful one it stays open for further
            // use.
            if (!success) Window?.Close();
        }

        private async Task ExecuteVertical(DimensionTypeModel dimensionTypeModel)
        {
            await Task.Delay(5);
            RevitTaskDimension.SetDimensionType(dimensionTypeModel);
            bool success = await RevitTaskDimension.ExecuteVertical();
            if (!success) Window?.Close();
        }
    }

    /// <summary>
    /// WindowLocation
    /// </summary>
    public class WindowLocation
    {
        /// <summary>
        /// Off until a window has closed once, so the first window keeps its startup placement.
        /// </summary>
        bool Enable { get; set; } = false;
        double Top { get; set; }
        double Left { get; set; }

        void Move(System.Windows.Window window)
        {
            if (!Enable) return;
            window.Top = Top;
            window.Left = Left;
        }
        void Remember(System.Windows.Window window)
        {
            Top = window.Top;
            Left = window.Left;
            Enable = true;
        }

        /// <summary>
        /// Record
        /// </summary>
        public void Record(System.Windows.Window window)
        {
            // Must be attached before the window is shown, since restoring happens on
            // SourceInitialized and recording on Closed.
            window.SourceInitialized += (s, e) => Move(window);
            window.Closed += (s, e) => Remember(window);
        }
    }
}

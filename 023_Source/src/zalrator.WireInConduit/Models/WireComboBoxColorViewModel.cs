/*
 * View model for a Revit window that lists the SuperWire entries cached in WireCache for the
 * active document and lets the user select, filter and colour their routes. Show loads the cached
 * collection, wraps it in a filtered view and opens a single WireRouteColorView bound to this
 * object. Every change to ElementsSelected starts a background UpdateFilter, which runs inside the
 * Revit API context through RevitTask and passes the selected wires' element ids and colours to
 * RoutesController. The route commands mark the selected circuits red, green or clear, then
 * refresh those wires and recolour them. Closing the window resets the route display, clears the
 * model and removes the document-closed callback.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.Mvvm;
using zalrator.WireInConduit.Revit.Views;

namespace zalrator.WireInConduit.Models
{
    public class WireComboBoxColorViewModel : ObservableObject
    { 
        /// <summary>
        /// Created anew on each Show, over the current Elements, with ComplexFilter as its
        /// predicate and SuperWireComparer for ordering.
        /// </summary>
        private zalrator.Revit.Mvvm.Utils.FilteredCollectionView<SuperWire> _filteredView;

        /// <summary>
        /// FilteredElements
        /// </summary>
        public zalrator.Revit.Mvvm.Utils.FilteredCollectionView<SuperWire> FilteredElements
        {
            get => _filteredView;
            set
            {
                if (Equals(FilteredElements, value)) return;
                _filteredView = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(FilteredElements)));
            }
        }

        // Keep track of Filter work on selected items no matter the filter text
        // or else selected elements might be taken off list because they don't match

        private bool ComplexFilter(SuperWire item, string arg)
        {
            //when filtering by selected elements
            if (arg == StringTable.Text307())
            {
                // True only when the item is in ElementsSelected, so the list keeps exactly the
                // selected wires whatever text they contain.
                return (ElementsSelected.IndexOf(item) == -1) == false;
            }

            // Any other argument falls back to a plain text match.
            return DefaultFilter(item, arg);
        }

        const string SelectedCode = "*";

        private static bool DefaultFilter(SuperWire item, string arg)
        {
            //when no filter text entered; no filtering applied
            if (string.IsNullOrEmpty(arg))
            {
                return true;
            }            

            // Case-insensitive substring test on the item's ToString. For example, text "Wire
            // A-12" matches the argument "a-1", while the argument "B" finds no index, so the item
            // is hidden.
            return (item.ToString().IndexOf(arg, StringComparison.InvariantCultureIgnoreCase) == -1) == false;
        }

        ObservableCollection<SuperWire> _elements;

        /// <summary>
        /// Elements
        /// </summary>
        public ObservableCollection<SuperWire> Elements
        {
            get => _elements;
            set
            {
                if (Equals(Elements, value)) return;
                _elements = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Elements)));
            }
        }

        /// <summary>
        /// Typed as object, so each consumer takes only its SuperWire items through OfType.
        /// </summary>
        ObservableCollection<object> _elementsSelected = new ObservableCollection<object>();

        /// <summary>
        /// ElementsSelected
        /// </summary>
        public ObservableCollection<object> ElementsSelected
        {
            get => _elementsSelected;
            set
            {
                if (Equals(ElementsSelected, value)) return;
                _elementsSelected = value;
                // Subscribes the new collection's CollectionChanged and starts a filter update
                // before the property change is raised.
                OnElementsSelectedChanged();
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ElementsSelected)));
            }
        }

        private async Task UpdateFilter(bool refreshCollection = false, bool setFilter = true)
        {
            if (ElementsSelected is null)
            {
                System.Console.WriteLine($"{StringTable.StringAt893()}{ElementsSelected}");
                return;
            }
            // Short pause before the Revit call, so a burst of collection changes settles first.
            await Task.Delay(50);
            // Everything below runs in the Revit API context, where the active document and its
            // selection can be read.
            await zalrator.Revit.Async.RevitTask.Run(a =>
            {               
                var uidoc = a.ActiveUIDocument;
                var doc = uidoc.Document;
                var selection = uidoc.Selection;

                if (refreshCollection)
                {
                    // With an empty Revit selection, nothing is rebuilt and refreshCollection
                    // stays true when passed on.
                    if (selection.GetElementIds().Count > 0)
                    {
                        var selectedIds = selection.GetElementIds();
                        // refresh selected elements from the Revit selection.
                        ElementsSelected.Clear();
                        // ElementsSelected is refilled under the StringTable.Text9() argument and
                        // switched to Text307() afterwards, so the view then shows only the wires
                        // just picked from Revit.
                        FilteredElements.FilterArgument = StringTable.Text9();
                        // A wire is taken when any of its ElementIds is in the Revit selection;
                        // FirstOrDefault yields the first such id, or null when none match.
                        foreach (var item in this.superWires.SuperWireCollection.Where(x => x.ElementIds.FirstOrDefault(selectedIds.Contains) is not null))
                        {
                            // Each Add raises CollectionChanged, which reaches StartUpdateFilter;
                            // no second run starts while this one is still pending.
                            ElementsSelected.Add(item);
                        }
                        FilteredElements.FilterArgument = StringTable.Text307();
                        // Set to false once the selection is rebuilt, so ShowSetColor receives
                        // false in that case.
                        refreshCollection = false;
                    }
                }

                var superWires = ElementsSelected.OfType<SuperWire>();
                var elementIds = superWires.Select(x => x.ElementIds).ToArray();
                // elementIds and colors come from the same sequence in the same order, so index i
                // of each array describes the same wire.
                var colors = superWires.Select(x => x.GetColor()).ToArray();

                var routesController = new Revit.Services.RoutesController();
                routesController.ShowSetColor(elementIds, colors, refreshCollection, setFilter);
            });
        }

        /// <summary>
        /// Holds the pending background run; null means no update is in progress.
        /// </summary>
        private Task updateFilterTask;

        private void StartUpdateFilter()
        {
            try
            {
                if (updateFilterTask == null)
                {
                    // Starts a run only when none is pending, so changes that arrive during a run
                    // don't start another.
                    updateFilterTask = Task.Run(RunUpdateFilter);
                }
            }
            catch
            {
            }
        }

        private async Task RunUpdateFilter()
        {
            await UpdateFilter();
            // Cleared after UpdateFilter finishes, so the next change can start a new run.
            updateFilterTask = null;
        }

        // Commands
        public zalrator.Revit.Mvvm.IRelayCommand CommandClose { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandShow { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandShowColor { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandRouteShow { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandRouteSetRed { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandRouteSetGreen { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandRouteClear { get; }
        public zalrator.Revit.Mvvm.IRelayCommand CommandOpenElectricalHideController { get; }

        // Properties

        private WindowLocation windowLocation = new WindowLocation();

        // Constructors 
        public WireComboBoxColorViewModel()
        {
            CommandClose = new zalrator.Revit.Mvvm.RelayCommand(Close);
            CommandShow = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandShowAsync);
            CommandShowColor = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandShowColorAsync);
            CommandRouteShow = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandRouteShowAsync);
            CommandRouteSetRed = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandRouteSetRedAsync);
            CommandRouteSetGreen = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandRouteSetGreenAsync);
            CommandRouteClear = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandRouteClearAsync);
            CommandOpenElectricalHideController = new zalrator.Revit.Mvvm.AsyncRelayCommand(CommandOpenElectricalHideControllerAsync);
        }
        /// <summary>
        /// The route window is closed first, which fires its Closing reset and its Closed cleanup,
        /// and the dialog opens 100 ms later in the Revit context.
        /// </summary>
        private async Task CommandOpenElectricalHideControllerAsync()
        {
            // Forcing to close the window and waiting
            viewRouteColor?.Close();
            await Task.Delay(100);

            // Open the ElectricalHideController with RevitTask
            await zalrator.Revit.Async.RevitTask.Run(a =>
            {
                var electricalHideController = new Revit.Core.Controller.ElectricalHideController();
                electricalHideController.ShowDialog(a);
            });
        }

        /// <summary>
        /// Rebuilds ElementsSelected from the current Revit selection, then applies the colours.
        /// </summary>
        private async Task CommandShowAsync() => await UpdateFilter(true, true);

        /// <summary>
        /// Reapplies colours for the current ElementsSelected without reading the Revit selection.
        /// </summary>
        private async Task CommandShowColorAsync() => await UpdateFilter();

        private async Task CommandRouteShowAsync()
        {
            await Task.Delay(100);
            await zalrator.Revit.Async.RevitTask.Run(RevitRouteShowRedAndGreen);
        }

        /// <summary>
        /// Order matters: mark the circuits, refresh the selected wires' cached data through
        /// RevitShow, then recolour through UpdateFilter with the updated wires.
        /// </summary>
        private async Task CommandRouteSetRedAsync()
        {
            await Task.Delay(100);
            await zalrator.Revit.Async.RevitTask.Run(RevitRouteSetRed);
            await RevitShow();
            await UpdateFilter();
        }

        private async Task CommandRouteSetGreenAsync()
        {
            await Task.Delay(100);
            await zalrator.Revit.Async.RevitTask.Run(RevitRouteSetGreen);
            await RevitShow();
            await UpdateFilter();
        }

        private async Task CommandRouteClearAsync()
        {
            await Task.Delay(100);
            await zalrator.Revit.Async.RevitTask.Run(RevitRouteClear);
            await RevitShow();
            await UpdateFilter();
        }

        /// <summary>
        /// Called when the window closes. It passes an empty element array to ShowRedAndGreen so
        /// that no circuit keeps a red or green route display.
        /// </summary>
        private async Task RevitRouteReset()
        {
            await Task.Delay(100);
            await zalrator.Revit.Async.RevitTask.Run(uiapp =>
            {
                new Revit.Services.RoutesController().ShowRedAndGreen(Array.Empty<Autodesk.Revit.DB.Element>());
            });
        }

        // Methods

        WireRouteColorView viewRouteColor;
        SuperWires superWires;

        /// <summary>
        /// Keeps at most one window. It returns early while one exists, and ViewClosed clears the
        /// field so the next Show builds a fresh one.
        /// </summary>
        void CreateViewRouteColor()
        {
            if (viewRouteColor is not null)
                return;

            viewRouteColor = new WireRouteColorView();
            windowLocation.Record(viewRouteColor);

            viewRouteColor.Title = LicenseChecker.GetAppInfo();
            viewRouteColor.DataContext = this;

            viewRouteColor.Closed += ViewClosed;
            viewRouteColor.Closing += ViewClosing;
            viewRouteColor.Loaded += OnViewLoaded;
            viewRouteColor.Unloaded += OnViewUnloaded;
            viewRouteColor.Closed += OnViewClose;
            // Registers CloseCreateViewRouteColor so that closing a Revit document closes this
            // window; OnViewClose removes it again.
            WireCache.AddDocumentClosed(CloseCreateViewRouteColor);
            viewRouteColor.Show();
        }

        public void Show(Autodesk.Revit.UI.UIApplication uiapp)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            // Documents without a WireCache entry are ignored, and no window is opened.
            if (WireCache.Contains(doc) == false)
                return;

            superWires = WireCache.GetOrCreate(doc);

            CreateViewRouteColor();

            // Each Show starts with an empty selection and rebinds Elements and the filtered view
            // to the cached collection.
            ElementsSelected.Clear();
            Elements = superWires.SuperWireCollection;
            foreach (var item in Elements)
            {
                // The returned string is discarded.
                item.ToString();
            }
            FilteredElements = new zalrator.Revit.Mvvm.Utils.FilteredCollectionView<SuperWire>(Elements, (item, arg) => ComplexFilter(item, arg), new SuperWireComparer());

            // Brings an already-open window to the front. The window was created by
            // CreateViewRouteColor only if none existed before.
            viewRouteColor?.Activate();            
        }

        private void CloseCreateViewRouteColor(Autodesk.Revit.DB.Document doc)
        {
            viewRouteColor?.Close();
        }

        private async Task RevitShow() => await zalrator.Revit.Async.RevitTask.Run(UpdateSuperWires);        

        private void RevitRouteShowRedAndGreen(Autodesk.Revit.UI.UIApplication uiapp)
        {
            if (ElementsSelected is null)
                return;

            // Each route method works on the Circuit of each selected SuperWire. If nothing is
            // selected, it passes an empty array.
            var elements = ElementsSelected.OfType<SuperWire>().Select(x => x.Circuit).ToArray();
            new Revit.Services.RoutesController().ShowRedAndGreen(elements);
        }

        private void RevitRouteClear(Autodesk.Revit.UI.UIApplication uiapp)
        {
            if (ElementsSelected is null)
                return;

            var elements = ElementsSelected.OfType<SuperWire>().Select(x => x.Circuit).ToArray();
            var routesController = new Revit.Services.RoutesController();
            routesController.SetClear(elements);
        }

        private void RevitRouteSetRed(Autodesk.Revit.UI.UIApplication uiapp)
        {
            if (ElementsSelected is null)
                return;

            var elements = ElementsSelected.OfType<SuperWire>().Select(x => x.Circuit).ToArray();
            var routesController = new Revit.Services.RoutesController();
            routesController.SetRed(elements);
        }

        private void RevitRouteSetGreen(Autodesk.Revit.UI.UIApplication uiapp)
        {
            if (ElementsSelected is null)
                return;

            var elements = ElementsSelected.OfType<SuperWire>().Select(x => x.Circuit).ToArray();
            var routesController = new Revit.Services.RoutesController();
            routesController.SetGreen(elements);
        }

        private void Close()
        {
            viewRouteColor?.Close();
        }

        private void UpdateSuperWires(Autodesk.Revit.UI.UIApplication uiapp)
        {
            if (ElementsSelected is null)
                return;            

            var elements = ElementsSelected.OfType<SuperWire>().ToArray();

            // Refreshes the cached data of the selected wires through the shared SuperWires
            // instance from WireCache.
            superWires.UpdateSuperWire(elements, true);
        }

        private void ViewClosed(object s, EventArgs h)
        {
            // Nulling the reference lets CreateViewRouteColor build a new window, and ModelClear
            // drops the lists bound to the closed one.
            viewRouteColor = null;
            ModelClear();
        }

        /// <summary>
        /// async void because it is an event handler. The window is not kept open while the reset
        /// runs.
        /// </summary>
        private async void ViewClosing(object s, CancelEventArgs h)
        {
            await RevitRouteReset();
        }

        /// <summary>
        /// Loading hooks ElementsSelected changes and triggers an initial colour update; unloading
        /// unhooks them.
        /// </summary>
        private void OnViewLoaded(object h, RoutedEventArgs i)
        {
            OnElementsSelectedLoad();
        }

        private void OnViewUnloaded(object h, RoutedEventArgs i)
        {
            OnElementsSelectedUnload();
        }

        private void OnViewClose(object s, EventArgs h)
        {
            // Unregisters the document-closed callback added in CreateViewRouteColor, so a later
            // document close doesn't reach this closed window.
            WireCache.RemoveDocumentClosed(CloseCreateViewRouteColor);
        }

        /// <summary>
        /// Any add, remove or clear on ElementsSelected ends here and schedules a background colour
        /// update.
        /// </summary>
        public void UpdateCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            StartUpdateFilter();
        }
        /// <summary>
        /// Property changed of ElementsSelected
        /// Call <see cref="OnElementsSelectedLoad"/>
        /// </summary>
        public void OnElementsSelectedChanged()
        {
            OnElementsSelectedLoad();
        }

        /// <summary>
        /// ElementsSelected unload subscriptions
        /// </summary>
        public void OnElementsSelectedUnload()
        {
            if (ElementsSelected != null)
            {
                ElementsSelected.CollectionChanged -= UpdateCollectionChanged;
            }
        }

        /// <summary>
        /// ElementsSelected load subscriptions
        /// </summary>
        public void OnElementsSelectedLoad()
        {
            if (ElementsSelected != null)
            {
                // Every call adds one more subscription, so a call on load and one from the setter
                // each add their own handler to the collection.
                ElementsSelected.CollectionChanged += UpdateCollectionChanged;
                StartUpdateFilter();
            }
        }

        public void ModelClear()
        {
            // Elements is set to null, while ElementsSelected is emptied in place, so the
            // collection instance and any handlers on it stay.
            Elements = null;
            ElementsSelected?.Clear();
        }
    }
}

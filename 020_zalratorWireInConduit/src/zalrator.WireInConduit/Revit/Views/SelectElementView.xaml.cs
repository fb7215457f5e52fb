/*
 * Wraps a list of arbitrary objects in a WPF window with a text filter so the user can pick a
 * subset of them. Each window gets a nested view model that holds three things: the original
 * elements, a filtered view over them, and the current selection. The window's buttons and
 * commands bind to that view model. Two static entry points open the window. ShowDialog opens it
 * modally and returns the chosen items cast back to T. Show opens it modelessly and reports
 * selection changes through a callback that is delayed by 50 ms.
 */
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI.Drawing;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit.Views
{
    public partial class SelectElementView
    {
        private ElementsViewModel ViewModel { get; set; }
        public ElementsViewModel GetViewModel()
        {
            return ViewModel;
        }
        /// <summary>
        /// When title is null or empty, Title is left as it is, so the window's existing title
        /// stays. The view model and DataContext are assigned before InitializeComponent, and the
        /// default size is set after it.
        /// </summary>
        public SelectElementView(IEnumerable<object> elements, string title = "Select Elements")
        {
            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }
            ViewModel = new ElementsViewModel(this, elements);
            this.DataContext = ViewModel;
            this.Icon = zalrator.WireInConduit.Properties.Resources.zalrator.GetBitmapSource();

            InitializeComponent();
            InitializeSize();
        }
        public IEnumerable<object> GetSelectedElements()
        {
            return ViewModel.ElementsSelected;
        }
        /// <summary>
        /// Returns an empty sequence without opening a window when elements is empty, and also when
        /// the user closes the dialog without confirming. OfType&lt;T&gt; filters the selected
        /// objects back to T, so objects of any other type are dropped.
        /// </summary>
        public static IEnumerable<T> ShowDialog<T>(IEnumerable<T> elements, string title = "Select Elements", Action<SelectElementView> beforeOpen = null)
        {
            if (elements.Any())
            {
                var selectElementView = new SelectElementView(elements.OfType<object>(), title);
                if (beforeOpen is not null)
                    beforeOpen(selectElementView);

                selectElementView.ShowDialog();
                if (selectElementView.DialogResult == true)
                {
                    return selectElementView.GetSelectedElements().OfType<T>();
                }
            }
            return Enumerable.Empty<T>();
        }
        /// <summary>
        /// Opens the window modelessly and returns at once. The first selection change schedules
        /// selectionChanged to run 50 ms later on the current synchronization context. Further
        /// changes inside that window see a non-null task and schedule nothing, so one callback
        /// covers a burst of changes. For example, CommandSelect on 3 filtered items raises 4
        /// CollectionChanged events (1 Clear and 3 Adds) but produces a single callback with 3
        /// items.
        /// </summary>
        public static void Show<T>(IEnumerable<T> elements, string title = "Select Elements", Action<T[]> selectionChanged = null, Action<SelectElementView> beforeOpen = null)
        {
            if (elements.Any())
            {
                var selectElementView = new SelectElementView(elements.OfType<object>(), title);
                Task task = null!;
                selectElementView.GetViewModel().ElementsSelected.CollectionChanged += (sender, e) =>
                {
                    try
                    {
                        if (task == null)
                        {
                            task = Task.Delay(50).ContinueWith(t =>
                            {
                                selectionChanged?.Invoke(selectElementView.GetViewModel().ElementsSelected.OfType<T>().ToArray());
                                task = null;
                            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown while scheduling the callback are written to the
                        // console and not rethrown.
                        Console.WriteLine(ex);
                    }
                };

                if (beforeOpen is not null)
                    beforeOpen(selectElementView);

                selectElementView.Show();
            }
        }

        /// <summary>
        /// The 400x440 size is also set as the minimum, so the window can grow but not shrink below
        /// its opening size.
        /// </summary>
        private void InitializeSize()
        {
            this.Width = 400;
            this.Height = 440;
            this.MinWidth = this.Width;
            this.MinHeight = this.Height;
            this.InitializeWindow(true);
            this.InitializeCloseEvents();
        }

        public class ElementsViewModel : ObservableObject
        {
            /// <summary>
            /// These properties are expression-bodied, so each read creates a new RelayCommand
            /// instance.
            /// </summary>
            public IRelayCommand CommandOk => new RelayCommand(() => ForceClose(true));
            public IRelayCommand CommandCancel => new RelayCommand(() => ForceClose(false));
            /// <summary>
            /// Replaces the selection with every item that currently passes the filter, then moves
            /// keyboard focus to the next control.
            /// </summary>
            public IRelayCommand CommandSelect => new RelayCommand(() => 
            {
                ElementsSelected.Clear();
                foreach (var item in FilteredElements)
                {
                    ElementsSelected.Add(item);
                }
                (System.Windows.Input.FocusManager.GetFocusedElement(window) as System.Windows.FrameworkElement)?.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            });

            private ObservableCollection<object> elementsSelected = new ObservableCollection<object>();

            public zalrator.Revit.Mvvm.Utils.FilteredCollectionView<object> FilteredElements { get; }
            public ObservableCollection<object> Elements { get; }
            public ObservableCollection<object> ElementsSelected => elementsSelected;

            /// <summary>
            /// When the filter text is exactly this value, only items that are already selected are
            /// shown.
            /// </summary>
            private const string FilterSelectedValue = "*";
            private System.Windows.Window window;

            public ElementsViewModel(System.Windows.Window window, IEnumerable<object> elements)
            {
                this.window = window;
                // Once the window has loaded, focus moves to its first focusable element.
                this.window.Loaded += (sender, e) => window.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
                this.ElementsSelected.Clear();
                this.Elements = new ObservableCollection<object>(elements);
                this.FilteredElements = new zalrator.Revit.Mvvm.Utils.FilteredCollectionView<object>(this.Elements, Filter, null);
            }

            /// <summary>
            /// The filter rules are applied in order. "*" matches only selected items. Null or
            /// empty text matches everything. Any other text matches when it is a case-insensitive
            /// substring of the item's ToString(), so "wire" matches "Wire 12".
            /// </summary>
            private bool Filter(object model, string name)
            {
                if (name == FilterSelectedValue)
                {
                    return ElementsSelected.IndexOf(model) != -1; ;
                }
                else if (string.IsNullOrEmpty(name))
                {
                    return true;
                }
                return model.ToString()!.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) != -1;
            }

            /// <summary>
            /// Setting DialogResult fails when the window was opened with Show instead of
            /// ShowDialog. In that case it falls back to Close, so OK and Cancel still close a
            /// modeless window.
            /// </summary>
            private void ForceClose(bool result = true)
            {
                try
                {
                    window.DialogResult = result;
                }
                catch
                {
                    window.Close();
                }
            }
        }
    }
}

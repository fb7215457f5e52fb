/*
 * Shows a modal list of objects that the user narrows with a text filter and copies into a
 * selection, then returns the chosen items to the caller as their own type. The static ShowDialog
 * builds the window. The window creates a nested view model and binds it as its DataContext. That
 * model owns the full list, a filtered view over it and the selected collection. Its Select
 * command copies whatever the filter currently shows into the selection. OK and Cancel set
 * DialogResult, which ShowDialog uses to decide whether to return that selection or nothing.
 */
using Resources;
using zalrator.Revit.Mvvm;
using zalrator.Revit.Mvvm.Utils;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Views.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Views
{
    /// <summary>
    /// Interaction logic for SelectElementView.xaml
    /// </summary>
    public partial class SelectElementView : Window
    {
        /// <summary>
        /// Set as the DataContext before InitializeComponent runs.
        /// </summary>
        private ElementsViewModel ViewModel;

        public ElementsViewModel GetViewModel() => ViewModel;

        public SelectElementView(IEnumerable<object> elements, string title = "Select Elements")
        {
            // A null or empty title keeps the window's existing title instead of blanking it.
            if (!string.IsNullOrEmpty(title))
                this.Title = title;
            ViewModel = new ElementsViewModel(this, elements);
            this.DataContext = ViewModel;
            this.Icon = StringTable.Text205().GetBitmapSource();
            InitializeComponent();
            this.InitializeWindowSettings();
        }

        public IEnumerable<object> GetSelectedElements() => ViewModel.ElementsSelected;

        /// <summary>
        /// Returns an empty sequence without opening a window when elements is empty, and also when
        /// the dialog ends any way other than OK. Items go in as object and come back through
        /// OfType&lt;T&gt;, so any item that is not a T is dropped.
        /// </summary>
        public static IEnumerable<T> ShowDialog<T>(IEnumerable<T> elements, string title = "Select Elements", Action<SelectElementView> beforeOpen = null)
        {
            if (elements.Any())
            {
                var view = new SelectElementView(elements.OfType<object>(), title);

                // Lets the caller adjust the window after construction but before it becomes
                // modal.
                beforeOpen?.Invoke(view);

                view.ShowDialog();

                // DialogResult is true only after the OK command; Cancel or closing the window
                // gives a non-true result.
                if (view.DialogResult == true)
                    return view.GetSelectedElements().OfType<T>();
            }

            return Enumerable.Empty<T>();
        }

        private void InitializeWindowSettings()
        {
            this.Width = 400;
            this.Height = 440;
            // The starting 400 by 440 size is also the minimum, so the window can grow but never
            // shrink below it.
            this.MinWidth = this.Width;
            this.MinHeight = this.Height;

            this.InitializeWindow(true);
            this.InitializeCloseEvents();
        }

        public class ElementsViewModel : ObservableObject
        {
            public IRelayCommand CommandOk => new RelayCommand(() => Close());
            public IRelayCommand CommandCancel => new RelayCommand(() => Cancel());
            public IRelayCommand CommandSelect => new RelayCommand(() => SelectElements());
            private FilteredCollectionView<object> filteredElements;
            public FilteredCollectionView<object> FilteredElements { get => filteredElements; private set => filteredElements = value; }
            private ObservableCollection<object> elements;
            public ObservableCollection<object> Elements { get => elements; private set => elements = value; }

            private ObservableCollection<object> elementsSelected = new ObservableCollection<object>();

            public ObservableCollection<object> ElementsSelected => elementsSelected;

            private const string FilterSelectedValue = "*";

            private Window window;

            public ElementsViewModel(Window window, IEnumerable<object> elements)
            {
                this.window = window;
                // Once the window is loaded, keyboard focus goes to its first focusable control.
                this.window.Loaded += (s, e) => this.window.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

                ElementsSelected.Clear();
                Elements = new ObservableCollection<object>(elements);
                // The predicate gets each item o and the filter text f. The value "*" keeps only
                // items already in ElementsSelected, and an empty or null filter keeps everything.
                // Any other text keeps items whose ToString contains it, ignoring case; e.g. the
                // filter "pan" keeps an item printing as "Panel A".
                FilteredElements = new FilteredCollectionView<object>(
                        Elements,
                        (o, f) =>
                        {
                            if (f == FilterSelectedValue)
                                return ElementsSelected.IndexOf(o) != -1;
                            if (string.IsNullOrEmpty(f))
                                return true;
                            return o.ToString().IndexOf(f, StringComparison.InvariantCultureIgnoreCase) != -1;
                        });
            }

            /// <summary>
            /// Setting DialogResult throws when the window was opened with Show rather than
            /// ShowDialog, so the catch falls back to a plain Close.
            /// </summary>
            private void Close(bool dialog = true)
            {
                try
                {
                    this.window.DialogResult = dialog;
                }
                catch
                {
                    this.window.Close();
                }
            }

            private void Close()
            {
                Close(true);
            }

            private void Cancel()
            {
                Close(false);
            }

            /// <summary>
            /// Replaces the previous selection with exactly the items the filter shows now, so one
            /// filter plus Select picks every match at once.
            /// </summary>
            private void SelectElements()
            {
                ElementsSelected.Clear();
                foreach (var item in FilteredElements)
                {
                    ElementsSelected.Add(item);
                }

                // Moves keyboard focus one step forward from the focused control; if nothing has
                // focus, the cast yields null and the move is skipped.
                var element = FocusManager.GetFocusedElement(this.window) as FrameworkElement;
                element?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}

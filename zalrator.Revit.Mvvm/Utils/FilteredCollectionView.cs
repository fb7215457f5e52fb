using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace zalrator.Revit.Mvvm.Utils
{
    /// <summary>
    /// The items of a source collection that pass the filter with the current FilterArgument (e.g. the text typed
    /// in a search box), in the comparer's order; it follows the changes of the source and of the argument.
    /// </summary>
    public class FilteredCollectionView<T> : IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly IEnumerable<T> source;
        private readonly Func<T, string, bool> filter;
        private readonly IComparer<T> comparer;
        private string filterArgument;

        public FilteredCollectionView(IEnumerable<T> source, Func<T, string, bool> filter, IComparer<T> comparer = null)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.filter = filter;
            this.comparer = comparer;
            if (source is INotifyCollectionChanged changed)
                changed.CollectionChanged += (s, e) => Refresh();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public string FilterArgument
        {
            get => filterArgument;
            set
            {
                if (filterArgument == value) return;
                filterArgument = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterArgument)));
                Refresh();
            }
        }

        private void Refresh()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            var items = source.Where(item => filter is null || filter(item, filterArgument));
            if (comparer != null) items = items.OrderBy(item => item, comparer);
            return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

/*
 * Holds the wires shown in a view and the selected one, and raises change notifications for data
 * binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace zalrator.WireInConduit.Models
{
    public class WireViewModel : BaseViewModel
    {
        public ObservableCollection<SuperWire> Elements
        {
            get => _Elements;
            set
            {
                // Equals here compares references, so assigning the same collection object raises
                // nothing.
                if (Equals(Elements, value))
                    return;
                _Elements = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<SuperWire> _Elements = new ObservableCollection<SuperWire>();

        public SuperWire ElementSelected
        {
            get => _ElementSelected;
            set
            {
                if (Equals(ElementSelected, value))
                    return;
                _ElementSelected = value;
                OnPropertyChanged();
            }
        }
        private SuperWire _ElementSelected;

        public void Add(SuperWire element)
        {
            Elements.Add(element);
        }

        public void SetElements(IEnumerable<SuperWire> elements)
        {
            // SetElements swaps in a new collection and raises one PropertyChanged for Elements,
            // while AddElements keeps the current collection and raises one collection change for
            // each added item.
            Elements = new ObservableCollection<SuperWire>(elements);
        }

        public void AddElements(IEnumerable<SuperWire> elements)
        {
            foreach (var element in elements)
                Elements.Add(element);
        }
    }
}

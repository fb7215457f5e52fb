/*
 * Holds the wire type models shown in a view and commits them all in one call, forwarding Commit
 * to each model in list order.
 */
using System.Collections.Generic;

namespace zalrator.WireInConduit.Models
{
    public class WireTypeViewModel : BaseViewModel
    {
        public List<WireTypeModel> Elements
        {
            get => _Elements;
            set
            {
                // Equals on lists compares references, so only assigning a different list raises
                // PropertyChanged.
                if (Equals(Elements, value))
                    return;
                _Elements = value;
                OnPropertyChanged();
            }
        }
        private List<WireTypeModel> _Elements = new List<WireTypeModel>();

        public void Add(WireTypeModel element)
        {
            // Add appends to the plain List and raises no change notification.
            Elements.Add(element);
        }

        public void Commit()
        {
            foreach (var element in Elements)
            {
                element.Commit();
            }
        }
    }
}

/*
 * Base for bindable models: raises PropertyChanged for one named property, or for every public
 * property found by reflection.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace zalrator.CircuitName.Models
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RefreshProperty(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public void RefreshAllProperties()
        {
            // GetType returns the runtime type, so the derived model's properties are included.
            foreach (var propertyInfo in GetType().GetProperties())
            {
                RefreshProperty(propertyInfo.Name);
            }
        }
    }
}

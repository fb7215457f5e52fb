using System.ComponentModel;
using System.Reflection;

namespace jalviNo.Models.Extensions
{
    /// <summary>
    /// Used to model NotifyPropertyChanged Sample
    /// </summary>
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Refresh Property name
        /// </summary>
        public void RefreshProperty(string propertyName)
        {
            // With no subscribers the event is skipped instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Refresh all Properties
        /// </summary>
        public void RefreshAllProperties()
        {
            // Raises one event per public property found by reflection, including inherited ones.
            foreach (var propertyInfo in this.GetType().GetProperties())
            {
                RefreshProperty(propertyInfo.Name);
            }
        }
    }
}

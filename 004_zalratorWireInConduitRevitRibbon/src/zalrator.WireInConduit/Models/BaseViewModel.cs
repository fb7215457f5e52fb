using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zalrator.WireInConduit.Models
{
    /// <summary>
    /// A view model that tells the view which property changed
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

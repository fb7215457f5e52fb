using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zalrator.Revit.Mvvm
{
    /// <summary>
    /// Base of the view models: INotifyPropertyChanged (CommunityToolkit.Mvvm) with the short setter Set.
    /// </summary>
    public abstract class ObservableObject : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Set the field and raise PropertyChanged when the value changes.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, propertyName);
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }
    }
}

/*
 * Ready-made IPropertyData implementations. PropertyData<T> is a plain typed holder, and
 * PropertyDataCollection<T> adds change notification and an observable Values list of choices.
 * Values set through the untyped IPropertyData.Value are converted to T with Convert.ChangeType
 * before they reach the typed Value and its virtual SetValue.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zalrator.Windows.Data
{
    public class PropertyData<T> : IPropertyData
    {
        private T value;

        public T Value
        {
            get => GetValue();
            set => SetValue(value);
        }

        public virtual void SetValue(T value)
        {
            this.value = value;
        }

        public virtual T GetValue()
        {
            return value;
        }

        public string Name { get; set; }

        object IPropertyData.Value
        {
            get => Value;
            // Conversion example: setting "42" on a PropertyData<int> stores 42, while a value
            // Convert.ChangeType cannot turn into T throws.
            set => Value = this.GetValue<T>(value);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class PropertyDataCollection<T> : INotifyPropertyChanged, IPropertyDataCollection
    {
        private T value;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public T Value
        {
            get => GetValue();
            set
            {
                if (Equals(this.value, value)) return;
                this.SetValue(value);
                // The explicitly implemented property's full name is raised besides "Value" so
                // that bindings on either path refresh.
                this.NotifyPropertyChanged("zalrator.Windows.Data.IPropertyData.Value");
                this.NotifyPropertyChanged(nameof(Value));
            }
        }

        public virtual void SetValue(T value)
        {
            this.value = value;
        }

        public virtual T GetValue()
        {
            return value;
        }

        public System.Collections.ObjectModel.ObservableCollection<T> Values { get; } = new System.Collections.ObjectModel.ObservableCollection<T>();
        System.Collections.IList IPropertyDataCollection.Values => Values;

        private string name;

        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                this.NotifyPropertyChanged();
            }
        }

        object IPropertyData.Value
        {
            get => Value;
            set
            {
                // This compares before conversion, so "42" against a stored 42 is not equal. The
                // typed Value setter then skips the store when the converted value matches, yet
                // the interface name is still raised here.
                if (Equals(Value, value)) return;
                Value = this.GetValue<T>(value);
                this.NotifyPropertyChanged("zalrator.Windows.Data.IPropertyData.Value");
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Wraps one named property of an arbitrary object as a bindable value with a display name and a
 * tooltip. Reads and writes go by property name through PropertyExtension's reflection lookups, so
 * the wrapped object needs no special interface. If the object raises PropertyChanged for that
 * same property name, the wrapper raises a change for Value, so views bound to the wrapper
 * refresh. The display name comes either from the given string or from a localization lookup on a
 * PropertyInfo, which also supplies the tooltip.
 */
using zalrator.Windows.Controls.ComponentModel;
using zalrator.Windows.Controls.Extensions;
using zalrator.Windows.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zalrator.Windows.Controls.Data
{
    /// <summary>
    /// PropertyInfoData
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    public class PropertyInfoData<T> : IPropertyData, INotifyPropertyChanged
    {
        /// <summary>
        /// Target whose property is read and written by name; it can be of any type.
        /// </summary>
        private readonly object item;
        /// <summary>
        /// Used for the reflection lookups and to filter the change events coming from item.
        /// </summary>
        private readonly string propertyName;
        /// <summary>
        /// Notify extension to update PropertyData
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string name;

        /// <summary>
        /// Value
        /// </summary>
        public T Value
        {
            get { return GetValue(); }
            set
            {
                // Compares against a fresh read from item, so writing an equal value skips both
                // the write and the notifications.
                if (Equals(Value, value))
                    return;
                SetValue(value);
                // Raised under the explicit interface member's full name as well as under Value,
                // so bindings to either member refresh.
                this.NotifyPropertyChanged("zalrator.Windows.Data.IPropertyData.Value");
                this.NotifyPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Constructor for <see cref="PropertyInfoData{T}"/>
        /// </summary>
        public PropertyInfoData(object item, string propertyName)
        {
            this.item = item;
            this.propertyName = propertyName;
            // Goes through the Name setter, which raises its own change notification.
            Name = this.propertyName;

            // Subscribing lets changes made directly on item reach listeners of this wrapper.
            if (this.item is INotifyPropertyChanged irn)
                irn.PropertyChanged += Notify_PropertyChanged;
        }

        /// <summary>
        /// Constructor for <see cref="PropertyInfoData{T}"/>
        /// </summary>
        public PropertyInfoData(object item, System.Reflection.PropertyInfo propertyInfo)
        {
            this.item = item;
            this.propertyName = propertyInfo.Name;

            var localized = propertyInfo.GetLocalizedValue();
            // Without a localized entry, or with a null localized Name, the raw property name is
            // shown; the tooltip then stays null when no entry is found.
            Name = localized?.Name ?? propertyName;
            ToolTip = localized?.Description;

            if (this.item is INotifyPropertyChanged irn)
                irn.PropertyChanged += Notify_PropertyChanged;
        }

        private void Notify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Exact string match, so events for other properties are ignored, and so is a null or
            // empty name.
            if (e.PropertyName == propertyName)
                this.NotifyPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Destructor <see cref="PropertyInfoData{T}"/>
        /// </summary>
        ~PropertyInfoData()
        {
            if (item is INotifyPropertyChanged irn)
                irn.PropertyChanged -= Notify_PropertyChanged;
        }

        /// <summary>
        /// GetValue
        /// </summary>
        public T GetValue()
        {
            // A missing property or a failed conversion yields default(T), because
            // PropertyExtension.GetValue<T> catches these cases.
            return PropertyExtension.GetValue<T>(item, propertyName);
        }
        /// <summary>
        /// SetValue
        /// </summary>
        public void SetValue(T value)
        {
            // PropertyExtension.SetValue swallows its own exceptions, so a failed write leaves the
            // value unchanged without an error.
            PropertyExtension.SetValue(item, propertyName, value);
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Ordinal comparison; assigning the same text raises no event.
                if (string.Equals(name, value))
                    return;
                name = value;
                this.NotifyPropertyChanged(nameof(Name));
            }
        }

        private string toolTip;

        /// <summary>
        /// ToolTip
        /// </summary>
        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                if (string.Equals(toolTip, value))
                    return;
                toolTip = value;
                this.NotifyPropertyChanged(nameof(ToolTip));
            }
        }

        /// <summary>
        /// EventHandler PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        object IPropertyData.Value
        {
            get { return Value; }
            set
            {
                // Compares the boxed current value with the incoming object. For example, a boxed
                // int 5 and the string "5" are not equal, so the conversion below still runs.
                if (Equals(Value, value))
                    return;
                // Converts the incoming object to T, then assigns it through the typed Value
                // setter, which does its own equality check and raises its own notifications.
                Value = IPropertyDataExtension.GetValue<T>(this, value);
                this.NotifyPropertyChanged("zalrator.Windows.Data.IPropertyData.Value");
            }
        }
    }
}

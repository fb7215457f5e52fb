using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Stores a method to get and set a value. 
    /// </summary>
    /// <typeparam name="T">The type of the value stored by this Parameter Factory.</typeparam>
    public class ActionParameterFactory<T> : IParameterFactory<T>, IParameterFactory
    {
        string name;
        /// <summary>
        /// Sets a function to set the value. 
        /// </summary>
        /// <param name="setValue"></param>
        public ActionParameterFactory(string name, Action<T> setValue = null, Func<T> getValue = null)
        {
            // A null name throws. The constructor without a name uses "Name".
            if (name is null) throw new ArgumentNullException(nameof(name));

            this.name = name;
            this.setValue = setValue;
            this.getValue = getValue;
        }
        /// <summary>
        /// Creates a Parameter that uses a function to set and get a value.
        /// </summary>
        /// <param name="setValue">Method to set the value</param>
        /// <param name="getValue">Method to get the value</param>
        public ActionParameterFactory(Action<T> setValue = null, Func<T> getValue = null) : this("Name", setValue, getValue) { }
        /// <summary>
        /// Name of all instances of this Parameter.
        /// </summary>
        public void SetName(string name)
        {
            if (name is null) throw new ArgumentNullException(nameof(name));
            this.name = name;
        }
        /// <summary>
        /// Gets and sets the value.
        /// </summary>
        public T Value { get => GetValue(); set => SetValue(value); }
        /// <summary>
        /// Name of all instances of this Parameter.
        /// </summary>
        public string Name => name;
        /// <summary>
        /// Untyped writes go through Convert.ChangeType, so the int 5 becomes 5.0 when T is double.
        /// A value that cannot be converted throws instead of being ignored.
        /// </summary>
        object IParameterFactory.Value { get => Value; set => Value = (T)Convert.ChangeType(value, typeof(T)); }
        /// <summary>
        /// Sets the value on element to its default value.
        /// </summary>
        public void ClearValue() => SetValue(default);
        /// <summary>
        /// Sets the value on element to its default value.
        /// </summary>
        public void DefaultValue() => SetValue(default);
        /// <summary>
        /// Element
        /// </summary>
        /// <returns>null</returns>
        public Element GetElement() => null;
        protected Action<T> setValue = null;
        protected Func<T> getValue = null;
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public T GetValue() => getValue != null ? getValue.Invoke() : default;
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public void SetValue(T value) => setValue?.Invoke(value);

        /// <inheritdoc/>
        public bool HasValue() => IsValueClear() == false;
        /// <inheritdoc/>
        public bool? IsValueClear() => Value == null || Value.Equals(default(T)) ? (bool?)true : false;

        /// <summary>
        /// Creates a Parameter that uses a function to set and get a value.
        /// </summary>
        /// <returns>The string name of this instance.</returns>
        public override string ToString() => GetValue()?.ToString();
    }
}

using System;

namespace zalrator.Windows.Data
{
    /// <summary>
    /// A named value shown as a row of a property grid.
    /// </summary>
    public interface IPropertyData
    {
        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Value
        /// </summary>
        object Value { get; set; }
    }

    /// <summary>
    /// A <see cref="IPropertyData"/> whose value is chosen from <see cref="Values"/>.
    /// </summary>
    public interface IPropertyDataCollection : IPropertyData
    {
        /// <summary>
        /// Values
        /// </summary>
        System.Collections.IList Values { get; }
    }

    public static class IPropertyDataExtension
    {
        internal static T GetValue<T>(this IPropertyData model, object value)
        {
            // Converts using the current culture, so "12" becomes 12 for int. A value that can't
            // be converted, or null for a value-type T, throws InvalidCastException.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public static Type GetValueType(this IPropertyData model)
        {
            // Throws when Value is null. Reports the runtime type of the value, not its declared
            // type.
            return model.Value.GetType();
        }
    }
}

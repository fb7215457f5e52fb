using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Stores a method for converting a string into a double value and a double value into a string.
    /// </summary>
    public class ActionFormatParameterFactory : ActionParameterFactory<string>, IParameterFormatOptions
    {
        /// <summary>
        /// Gets or sets the units. Internally this is mapped to internal Format Options property.
        /// </summary>
        public ForgeFormatOptions ForgeFormatOptions { get; set; } = new ForgeFormatOptions();
        /// <summary>
        /// Creates a Parameter that uses a function to set and get a <see cref="double"/> value.
        /// Allow setup and get a string value in Format.
        /// </summary>
        /// <param name="name">The name of this Parameter.</param>
        /// <param name="setValue">Method to set the value</param>
        /// <param name="getValue">Method to get the value</param>
        public ActionFormatParameterFactory(string name, Action<double> setValue, Func<double> getValue) : base(name)
        {
            // The base delegates are swapped for string adapters, and the caller's double
            // delegates are kept apart and only reached through them. Reads and writes on this
            // factory are therefore always text.
            this.setValue = this.SetStringValue;
            this.getValue = this.GetStringValue;
            this.getDoubleValue = getValue;
            this.setDoubleValue = setValue;
        }
        Func<double> getDoubleValue = null;
        Action<double> setDoubleValue = null;
        /// <summary>
        /// Creates a Parameter that uses a function to set and get a <see cref="double"/> value.
        /// Allow setup and get a string value in Format.
        /// <code>
        /// ActionFormatParameterFactory prlFormatParameterFactory =
        ///     new ActionFormatParameterFactory(
        ///         (v) => prOverride.WordSpacing(new Autodesk.Revit.UI.ValueAtZero<double>(v)),
        ///         () =>
        ///         {
        ///             prOverride.WordSpacing(new Autodesk.Revit.UI.ValueAtZero<double>(1)).TryGetTopValue(out double value);
        ///             return value;
        ///         });
        /// </code>
        /// </summary>
        /// <param name="setValue">Method to set the value</param>
        /// <param name="getValue">Method to get the value</param>
        public ActionFormatParameterFactory(Action<double> setValue, Func<double> getValue) : this("Name", setValue, getValue)
        {
        }
        private void SetStringValue(string value)
        {
            // Text that does not parse is ignored: the double setter is not invoked, so the stored
            // value stays unchanged.
            if (UnitsExtension.TryParse(this.ForgeFormatOptions, value, out double result, out var _))
            {
                this.setDoubleValue?.Invoke(result);
            }
        }
        private string GetStringValue()
        {
            // With no getter this returns an empty string rather than formatting a zero.
            if (this.getDoubleValue != null)
            {
                var value = this.getDoubleValue();
                // The current ForgeFormatOptions are used, so changing them after construction
                // changes what later reads return.
                return UnitsExtension.Format(this.ForgeFormatOptions, value);
            }
            return string.Empty;
        }
    }
}

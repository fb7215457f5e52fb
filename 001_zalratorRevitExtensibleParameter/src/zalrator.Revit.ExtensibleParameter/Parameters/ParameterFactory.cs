using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Factory Class for <seealso cref="Parameter"/> with the value type <typeparamref name="T"/>.
    /// Without the parameter on the element the value is kept in memory.
    /// </summary>
    public class ParameterFactory<T> : IParameterFactory<T>, IParameterElement<Parameter>
    {
        private T value = default;

        public ParameterFactory(Parameter parameter)
        {
            Parameter = parameter;
            Element = parameter?.Element;
        }

        public ParameterFactory(Element element, BuiltInParameter builtInParameter)
        {
            Element = element;
            Parameter = element.get_Parameter(builtInParameter);
        }

        public ParameterFactory(Element element, Definition definition)
        {
            Element = element;
            Parameter = element.get_Parameter(definition);
        }

        public ParameterFactory(Element element, Guid guid)
        {
            Element = element;
            Parameter = element.get_Parameter(guid);
        }

        /// <summary>
        /// The parameter named <paramref name="name"/>, else the first whose name ends with it.
        /// </summary>
        public ParameterFactory(Element element, string name)
        {
            Element = element;
            Parameter = element.LookupParameter(name);
            if (Parameter is null)
            {
                Parameter = element.GetOrderedParameters().FirstOrDefault(p => p.Definition.Name.EndsWith(name));
            }
        }

        protected Element Element { get; }
        protected Parameter Parameter { get; }

        /// <inheritdoc/>
        public string Name => Parameter?.Definition?.Name;

        /// <inheritdoc/>
        public T Value { get => GetValue(); set => SetValue(value); }

        object IParameterFactory.Value { get => Value; set => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }

        /// <inheritdoc/>
        public Element GetElement() => Element;

        /// <inheritdoc/>
        public Parameter GetParameter() => Parameter;

        /// <inheritdoc/>
        public virtual T GetValue()
        {
            if (Parameter is null) return value;
            object result;
            switch (Parameter.StorageType)
            {
                case StorageType.Integer: result = Parameter.AsInteger(); break;
                case StorageType.Double: result = Parameter.AsDouble(); break;
                case StorageType.String: result = Parameter.AsString(); break;
                case StorageType.ElementId: result = Parameter.AsElementId(); break;
                default: return default;
            }
            if (result is null) return default;
            if (result is T typed) return typed;
            if (typeof(T) == typeof(bool)) return (T)(object)((int)result != 0);
            if (typeof(T) == typeof(string)) return (T)(object)Parameter.AsValueString();
            return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        public virtual void SetValue(T value)
        {
            this.value = value;
            if (Parameter is null) return;
            switch ((object)value)
            {
                case bool boolean: Parameter.Set(boolean ? 1 : 0); break;
                case int integer: Parameter.Set(integer); break;
                case double number: Parameter.Set(number); break;
                case string text: Parameter.Set(text); break;
                case ElementId elementId: Parameter.Set(elementId); break;
                case Element element: Parameter.Set(element.Id); break;
            }
        }

        /// <inheritdoc/>
        public void ClearValue() => Parameter?.ClearValue();

        /// <inheritdoc/>
        public bool? IsValueClear()
        {
            if (Parameter is null) return null;
            if (!Parameter.HasValue) return true;
            if (Parameter.StorageType == StorageType.String) return string.IsNullOrEmpty(Parameter.AsString());
            if (Parameter.StorageType == StorageType.ElementId) return Parameter.AsElementId() == ElementId.InvalidElementId;
            return false;
        }

        /// <inheritdoc/>
        public void DefaultValue() => SetValue(default);

        /// <inheritdoc/>
        public bool HasValue() => IsValueClear() == false;

        public override string ToString() => $"{Value}";
    }
}

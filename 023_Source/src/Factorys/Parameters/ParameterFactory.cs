/*
 * Binds one parameter of a Revit element and exposes it as a typed Value. The parameter is located
 * by parameter object, built-in id, definition, GUID or name. Reads and writes go through the
 * ParameterValueExtensions helpers. When no parameter was found, writes are kept only in memory
 * and reads return that kept value instead of touching Revit.
 */
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.WireInConduit.Extensions;
using System.Linq;

namespace zalrator.WireInConduit.Factorys.Parameters
{
    public class ParameterFactory<T> : IParameterFactory<T>
    {
        public ParameterFactory(Parameter parameter)
        {
            Parameter = parameter;
            Element = parameter.Element;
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

        public ParameterFactory(Element element, System.Guid guid)
        {
            Element = element;
            Parameter = element.get_Parameter(guid);
        }
        public ParameterFactory(Element element, string name)
        {
            Element = element;
            Parameter = element.LookupParameter(name);
            // Fallback when no exact name match exists: it takes the first parameter, in Revit's
            // display order, whose definition name ends with the given text, so a suffix can match
            // a longer name.
            if (Parameter == null)
                Parameter = element.GetOrderedParameters().Where(e => e.Definition.Name.EndsWith(name)).FirstOrDefault();
        }

        public Element Element { get; private set; }
        public Parameter Parameter { get; private set; }
        T ValueStorage { get; set; }
        public T Value { get => GetValue(); set => SetValue(value); }

        public virtual void SetValue(T value)
        {
            // Kept even when a parameter exists, but only read back when Parameter is null.
            ValueStorage = value;

            var parameter = Parameter;
            if (parameter == null) return;

            parameter.WriteValue(value);
        }
        public virtual T GetValue()
        {
            if (Parameter != null)
                return Parameter.ReadStorageValue() is T typed ? typed : Parameter.ReadValue<T>();
            return ValueStorage;
        }
        public virtual void ClearValue()
        {
            var parameter = Parameter;
            if (parameter == null) return;

            parameter.ResetValue();
        }
        public virtual System.Nullable<bool> IsValueClear()
        {
            var parameter = Parameter;
            if (parameter == null) return null;

            return parameter.IsClean();
        }
        public virtual void DefaultValue()
        {
            var parameter = Parameter;
            if (parameter == null) return;

            // For reference types default(T) is null, which WriteValue turns into a reset.
            parameter.WriteValue(default(T));
        }
        public override string ToString() => $"{Value}";
    }
}

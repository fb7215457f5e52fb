/*
 * Gives typed access to one parameter of an element, found by built-in id, definition, GUID or
 * name. Reads and writes go through the Parameter extensions, and when no parameter is found the
 * value lives only in memory.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Factorys.Parameters.Interfaces;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Factorys.Parameters
{
    /// <summary>
    /// Factory Class for <seealso cref="Parameter"/> with <seealso langword="type"/>
    /// </summary>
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

        public ParameterFactory(Element element, Guid guid)
        {
            Element = element;
            Parameter = element.get_Parameter(guid);
        }

        public ParameterFactory(Element element, string name)
        {
            Element = element;
            Parameter = element.LookupParameter(name);
            // Falls back to the first ordered parameter whose name ends with name; e.g. "Diameter"
            // can match "Conduit Diameter".
            if (Parameter is null)
            {
                Parameter = element.GetOrderedParameters().Where(p => p.Definition.Name.EndsWith(name)).FirstOrDefault();
            }
        }

        public Element Element { get; private set; }
        public Parameter Parameter { get; private set; }

        public T Value { get { return GetValue(); } set { SetValue(value); } }

        /// <summary>
        /// Holds the last written value, which is returned only when no parameter exists.
        /// </summary>
        private T _value = default;
        public virtual void SetValue(T value)
        {
            _value = value;
            // Calls the object overload in ParameterFactoryExtension, and its success flag is
            // discarded.
            Parameter?.SetValue(value);
        }

        public virtual T GetValue()
        {
            if (Parameter is null) return _value;
            object value = Parameter.GetValueObject();
            // Integer storage becomes bool when T is bool; an element id becomes the element
            // itself when T is Element or a subtype of it.
            if (value is int intValue && typeof(T) == typeof(bool)) value = intValue != 0;
            else if (value is ElementId id && typeof(Element).IsAssignableFrom(typeof(T))) value = Element?.Document?.GetElement(id);
            // Other values are unboxed directly, so T must match the storage type; e.g. int on a
            // Double parameter throws InvalidCastException.
            return (T)value;
        }

        public virtual void ClearValue()
        {
            Parameter?.SetValueClear();
        }
        /// <summary>
        /// Returns null when no parameter exists.
        /// </summary>
        public virtual bool? IsValueClear()
        {
            return Parameter?.IsValueClear();
        }

        public virtual void DefaultValue()
        {
            // For reference types default(T) is null, which the extension turns into a clear.
            Parameter?.SetValue(default(T));
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }
}

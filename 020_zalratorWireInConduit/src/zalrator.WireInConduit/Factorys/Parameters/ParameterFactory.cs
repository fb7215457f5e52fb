/*
 * Finds a Revit parameter on an element and reads or writes it as T. The parameter can be found by
 * built-in id, definition, GUID or name. The extension class maps T, or the parameter's storage
 * type, onto the matching As* and Set calls. If no parameter is found, writes are kept in a
 * private field, so Value still round-trips in memory.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Factorys.Parameters;
public class ParameterFactory<T> : IParameterFactory<T>
{
    /// <summary>
    /// The parameter must not be null, because its Element is read here.
    /// </summary>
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
        if (Parameter is null)
        {
            // The fallback matches by suffix and takes the first hit in the ordered list, so
            // "Length" would also match "Cable Length".
            Parameter = element.GetOrderedParameters().Where(p => p.Definition.Name.EndsWith(name)).FirstOrDefault();
        }
    }

    public Element Element { get; private set; }
    public Parameter Parameter { get; private set; }
    /// <summary>
    /// Goes through the virtual methods, so a subclass's conversion, such as the double factor,
    /// also applies to Value.
    /// </summary>
    public T Value { get { return GetValue(); } set { SetValue(value); } }
    private T _value = default;
    public virtual void SetValue(T value)
    {
        // The field is always updated, but GetValue reads it only when no parameter exists.
        _value = value;
        Parameter?.SetValue(value);
    }

    public virtual T GetValue()
    {
        if (Parameter != null)
        {
            var value = Parameter?.GetValueObject();
            // The raw stored object is returned as-is when its runtime type is already T.
            // Otherwise the value is converted: an integer read as bool is a boxed int, not a
            // bool, so it falls through to AsInteger() > 0.
            if (value is T typed) return typed;
            return Parameter.GetValue<T>();
        }
        return _value;
    }

    public virtual void ClearValue()
    {
        Parameter?.SetValueClear();
    }

    public virtual bool? IsValueClear()
    {
        return Parameter?.IsValueClear();
    }

    public virtual void DefaultValue()
    {
        // For string T, default is null, and the SetValue extension returns false without writing
        // anything.
        Parameter?.SetValue(default(T));
    }

    public override string ToString()
    {
        return $"{Value}";
    }
}

internal static class ParameterFactoryExtension
{
    /// <summary>
    /// Only bool, int, string, double, ElementId and Element are read. For any other T, value stays
    /// as boxed default(T).
    /// </summary>
    public static T GetValue<T>(this Parameter parameter)
    {
        object value = default(T);

        Type type = typeof(T);

        if (type.Equals(typeof(bool)))
            value = parameter.AsInteger() > 0;

        else if (type.Equals(typeof(int)))
            value = parameter.AsInteger();

        else if (type.Equals(typeof(string)))
            value = parameter.AsString();

        else if (type.Equals(typeof(double)))
            value = parameter.AsDouble();

        else if (type.Equals(typeof(ElementId)))
            value = parameter.AsElementId();

        else if (type.Equals(typeof(Element)))
            value = parameter.Element.Document.GetElement(parameter.AsElementId());

        // Catches a null from AsString, a missing element, or the default of a reference T.
        if (value is null) return default(T);

        // Objects that are already of type T, such as ElementId or Element, pass through
        // ChangeType unchanged.
        return (T)Convert.ChangeType(value, type);
    }

    public static object GetValueObject(this Parameter parameter)
    {
        // Storage types other than the four listed, such as None, give null.
        switch (parameter.StorageType)
        {
            case StorageType.Integer:
                return parameter.AsInteger();
            case StorageType.Double:
                return parameter.AsDouble();
            case StorageType.ElementId:
                return parameter.AsElementId();
            case StorageType.String:
                return parameter.AsString();
            default:
                return null;
        }
    }

    /// <summary>
    /// Dispatches on the value's runtime type, not on T. A bool is stored as 1 or 0, and an Element
    /// as its Id. Null or any other type returns false without writing.
    /// </summary>
    public static bool SetValue(this Parameter parameter, object value)
    {
        if (value is null) return false;
        Type type = value.GetType();
        if (type.Equals(typeof(int)))
            return parameter.Set((int)value);

        if (type.Equals(typeof(bool)))
            return parameter.Set(((bool)value) ? 1 : 0);

        if (type.Equals(typeof(double)))
            return parameter.Set((double)value);

        if (type.Equals(typeof(string)))
            return parameter.Set((string)value);

        if (type.Equals(typeof(ElementId)))
            return parameter.Set((ElementId)value);

        if (type.Equals(typeof(Element)))
            return parameter.Set(((Element)value).Id);

        return false;
    }

    public static bool SetValueClear(this Parameter parameter)
    {
        // Resets the value to a zero-like value for its storage type: 0, 0.0, InvalidElementId or
        // an empty string.
        switch (parameter.StorageType)
        {
            case StorageType.Integer:
                return parameter.Set(0);
            case StorageType.Double:
                return parameter.Set(0.0);
            case StorageType.ElementId:
                return parameter.Set(ElementId.InvalidElementId);
            case StorageType.String:
                return parameter.Set("");
            default:
                return false;
        }
    }
}

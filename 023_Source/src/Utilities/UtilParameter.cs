/*
 * Converts between Revit parameter storage and plain .NET values. ReadStorageValue and ReadValue
 * pick an accessor by storage type or by requested type. WriteValue picks a Set overload by the
 * value's runtime type, and ResetValue writes the storage type's empty value. Booleans travel as
 * the integers 1 and 0, and Elements travel as their ids.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System;

namespace CircuitParameterHelpers
{
    internal static partial class ParameterValueExtensions
    {
        public static T ReadValue<T>(this Parameter parameter)
        {
            object value = null;
            Type type = typeof(T);
            // Any positive stored integer reads as true. A requested type outside this list leaves
            // value null, so default(T) comes back.
            if (type.Equals(typeof(bool))) value = parameter.AsInteger() > 0;
            else if (type.Equals(typeof(int))) value = parameter.AsInteger();
            else if (type.Equals(typeof(string))) value = parameter.AsString();
            else if (type.Equals(typeof(double))) value = parameter.AsDouble();
            else if (type.Equals(typeof(ElementId))) value = parameter.AsElementId();
            else if (type.Equals(typeof(Element))) value = parameter.Element.Document.GetElement(parameter.AsElementId());
            // Also reached when AsString returns null or the stored id resolves to no element.
            if (value == null)
            {
                return default(T);
            }
            else
            {
                return value is T ? (T)value : (T)Convert.ChangeType(value, type);
            }
        }
        public static object ReadStorageValue(this Parameter parameter)
        {
            // Boxes the value in its natural type; StorageType.None yields null.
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
        public static bool WriteValue(this Parameter parameter, object value)
        {
            // Null clears the parameter instead of failing. Matching uses the exact runtime type,
            // and an unsupported type returns false without writing anything.
            if (value is null) return parameter.ResetValue();
            Type type = value.GetType();

            if (type.Equals(typeof(int)))
                return parameter.Set((int)value);
            if (type.Equals(typeof(bool)))
                return parameter.Set((bool)value ? 1 : 0);
            if (type.Equals(typeof(double)))
                return parameter.Set((double)value);
            if (type.Equals(typeof(string)))
                return parameter.Set((string)value);
            if (type.Equals(typeof(ElementId)))
                return parameter.Set((ElementId)value);
            if (value is Element)
                return parameter.Set(((Element)value).Id);

            return false;
        }
        public static bool ResetValue(this Parameter parameter)
        {
            // Returns the result of Set, or false for StorageType.None.
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return parameter.Set(0);
                case StorageType.Double:
                    return parameter.Set(0.0d);
                case StorageType.ElementId:
                    return parameter.Set(ElementId.InvalidElementId);
                case StorageType.String:
                    return parameter.Set(string.Empty);
                default:
                    return false;
            }
        }
    }
}

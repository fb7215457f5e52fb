/*
 * Reads and writes Revit parameter values as CLR types. GetValue<T> chooses the accessor from the
 * requested type, GetValueObject from the parameter's StorageType, and SetValue from the runtime
 * type of the value, while SetValueClear writes an empty value suited to the storage.
 * ParameterFactory relies on GetValueObject, SetValue and SetValueClear for its typed access.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Factorys.Parameters
{
    /// <summary>
    /// Extension Parameter
    /// <para>Get and Set Value from <seealso cref="Parameter"/></para>
    /// </summary>
    internal static class ParameterFactoryExtension
    {
        /// <summary>
        /// Get Parameter value with <seealso langword="type"/>
        /// </summary>
        public static T GetValue<T>(this Parameter parameter)
        {
            // Stays null for any T not listed, so unsupported types return default(T).
            object result = null;
            var type = typeof(T);

            if (type.Equals(typeof(bool)))
            {
                // Any positive integer reads as true; 0 and negative values read as false.
                result = parameter.AsInteger() > 0;
            }
            else if (type.Equals(typeof(int)))
            {
                result = parameter.AsInteger();
            }
            else if (type.Equals(typeof(string)))
            {
                result = parameter.AsString();
            }
            else if (type.Equals(typeof(double)))
            {
                result = parameter.AsDouble();
            }
            else if (type.Equals(typeof(ElementId)))
            {
                result = parameter.AsElementId();
            }
            else if (type.Equals(typeof(Element)))
            {
                // The id is resolved in the parameter's own document; T must be exactly Element,
                // so a subtype such as Wall falls through to default.
                var document = parameter.Element.Document;
                result = document.GetElement(parameter.AsElementId());
            }

            if (result is null) return default(T);
            // Each branch yields the requested type, so a typed result returns here unchanged.
            if (result is T typedResult) return typedResult;
            return (T)Convert.ChangeType(result, type);
        }

        /// <summary>
        /// Get Parameter value object with correct use of the <seealso cref="StorageType"/>
        /// </summary>
        static public object GetValueObject(this Parameter parameter)
        {
            // StorageType.None, and any other value, gives null.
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
        /// Set Parameter value by <seealso langword="type"/>
        /// </summary>
        public static bool SetValue(this Parameter parameter, object value)
        {
            // A null value clears the parameter instead of writing it.
            if (value is null) { return parameter.SetValueClear(); }
            var type = value.GetType();
            // Matching uses the exact runtime type, so a long or float value is not written and
            // the method returns false.
            if (type.Equals(typeof(int))) { return parameter.Set((int)value); }
            if (type.Equals(typeof(bool))) { return parameter.Set((bool)value ? 1 : 0); }
            if (type.Equals(typeof(double))) { return parameter.Set((double)value); }
            if (type.Equals(typeof(string))) { return parameter.Set((string)value); }
            if (type.Equals(typeof(ElementId))) { return parameter.Set((ElementId)value); }
            // Any Element subtype writes its id.
            if (value is Element element) { return parameter.Set(element.Id); }
            // Returns false without touching the parameter.
            return false;
        }

        /// <summary>
        /// Set Parameter to empty value or <seealso cref="ElementId.InvalidElementId"/> if is <seealso cref="StorageType.ElementId"/>
        /// </summary>
        static public bool SetValueClear(this Parameter parameter)
        {
            // Integer and double parameters are cleared to zero, so a cleared value reads the same
            // as an explicit 0.
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return parameter.Set(0);
                case StorageType.Double:
                    return parameter.Set(0.0);
                case StorageType.ElementId:
                    // ElementId parameters point to no element once cleared.
                    return parameter.Set(ElementId.InvalidElementId);
                case StorageType.String:
                    return parameter.Set("");
                default:
                    return false;
            }
        }
    }
}

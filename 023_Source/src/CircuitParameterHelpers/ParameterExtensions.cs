/*
 * Extension helpers that read, write, copy and clear Revit parameter values by dispatching on the
 * parameter's storage type, plus a name-to-parameter index for an element. The copy methods
 * convert between integer and double and accept element ids only from element ids. They fill
 * string targets from either a string or the source's display text, and return false for any other
 * pairing. The object-valued setters pick the Set overload from the exact runtime type of the
 * value. A value boxed by GetValue always has one of the four types SetValue accepts.
 */
using Autodesk.Revit.DB;
using System;
using zalrator.WireInConduit;
using Resources;

namespace CircuitParameterHelpers
{
    internal static class ParameterExtensions
    {
        /// <summary>
        /// Returns the result of target.Set, or false when the storage types cannot be paired or
        /// any call in the body throws. Example: a double source holding 2.7 copied into an integer
        /// target is truncated toward zero and stored as 2, and -2.7 becomes -2.
        /// </summary>
        public static bool CopyValueFrom(this Parameter target, Parameter source)
        {
            try
            {
                switch (target.StorageType)
                {
                    case StorageType.Integer:
                        if (source.StorageType.Equals(StorageType.Integer))
                        {
                            return target.Set(source.AsInteger());
                        }
                        if (source.StorageType.Equals(StorageType.Double))
                        {
                            return target.Set((int)source.AsDouble());
                        }
                        break;
                    case StorageType.Double:
                        if (source.StorageType.Equals(StorageType.Integer))
                        {
                            return target.Set((double)source.AsInteger());
                        }
                        if (source.StorageType.Equals(StorageType.Double))
                        {
                            return target.Set(source.AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (source.StorageType.Equals(StorageType.ElementId))
                        {
                            return target.Set(source.AsElementId());
                        }
                        break;
                    case StorageType.String:
                        if (source.StorageType.Equals(StorageType.String))
                        {
                            return target.Set(source.AsString());
                        }
                        // A string target accepts any source type through AsValueString, the text
                        // Revit formats for the value, so integer, double and element id sources
                        // all land here.
                        return target.Set(source.AsValueString());
                    default:
                        break;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the value boxed as int, double, ElementId or string according to storage type.
        /// Any other storage type gives null, so callers must check before unboxing.
        /// </summary>
        public static object GetValue(this Parameter parameter)
        {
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
                    break;
            }
            return null;
        }

        /// <summary>
        /// Matching is on the exact runtime type, with no numeric widening. A boxed long, float or
        /// bool returns false without touching the parameter, as does null.
        /// </summary>
        public static bool SetValue(this Parameter parameter, object newValue)
        {
            if (newValue == null) return false;
            var value = newValue.GetType();
            if (value.Equals(typeof(int))) return parameter.Set((int)newValue);
            if (value.Equals(typeof(double))) return parameter.Set((double)newValue);
            if (value.Equals(typeof(string))) return parameter.Set((string)newValue);
            if (value.Equals(typeof(ElementId))) return parameter.Set((ElementId)newValue);
            return false;
        }

        /// <summary>
        /// Resets by storage type: zero for numbers, InvalidElementId for references, and the
        /// StringTable.Text9() value for strings. Any other storage type returns false.
        /// </summary>
        public static bool ClearValue(this Parameter parameter)
        {
            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    return parameter.Set(0);
                case StorageType.Double:
                    return parameter.Set(0d);
                case StorageType.ElementId:
                    return parameter.Set(ElementId.InvalidElementId);
                case StorageType.String:
                    return parameter.Set(StringTable.Text9());
                default:
                    break;
            }
            return false;
        }

        public static System.Collections.Generic.Dictionary<string, Parameter> GetParameterMap(this Element element)
        {
            var parametersByName = new System.Collections.Generic.Dictionary<string, Parameter>();
            var parameters = new System.Collections.Generic.List<Parameter>();
            foreach (Parameter parameter in element.ParametersMap)
            {
                parameters.Add(parameter);
            }
            foreach (Parameter parameter in parameters)
            {
                var definition = parameter.Definition;
                // Parameters whose definition is not an InternalDefinition are left out of the map
                // entirely.
                var datelabel = definition as InternalDefinition;
                if (datelabel != null)
                {
                    var rvtparameter = datelabel.BuiltInParameter;
                    // INVALID marks a parameter that is not built in, and such a parameter is
                    // keyed only by its definition name.
                    if (rvtparameter.Equals(BuiltInParameter.INVALID))
                    {
                        var labelName = definition.Name;
                        // Keys are unique and the first parameter seen under a name wins. Later
                        // parameters with the same name are skipped silently, so the result
                        // depends on the enumeration order of ParametersMap.
                        if (!parametersByName.ContainsKey(labelName))
                        {
                            parametersByName.Add(labelName, parameter);
                        }
                    }
                    else
                    {
                        // A built-in parameter is added under both its English and Brazilian
                        // labels, so one parameter can appear under two keys. When both labels are
                        // the same text, only one entry is made.
                        var labelName = LabelUtils.GetLabelFor(rvtparameter, ApiLanguage.LanguageEnglish());
                        if (!parametersByName.ContainsKey(labelName))
                        {
                            parametersByName.Add(labelName, parameter);
                        }
                        labelName = LabelUtils.GetLabelFor(rvtparameter, ApiLanguage.LanguageBrazilian());
                        if (!parametersByName.ContainsKey(labelName))
                        {
                            parametersByName.Add(labelName, parameter);
                        }
                    }
                }
            }
            return parametersByName;
        }

        /// <summary>
        /// Applies the same storage-type conversions as CopyValueFrom to the parameter found by
        /// name on this element, and returns false when no parameter has that name. Unlike
        /// CopyValueFrom, exceptions from Set or from the source accessors are not caught and reach
        /// the caller.
        /// </summary>
        public static bool CopyParameterValue(this Element element, string parameterName, Parameter source)
        {
            var target = element.LookupParameter(parameterName);
            if (target != null)
            {
                switch (target.StorageType)
                {
                    case StorageType.Integer:
                        if (source.StorageType.Equals(StorageType.Integer))
                        {
                            return target.Set(source.AsInteger());
                        }
                        if (source.StorageType.Equals(StorageType.Double))
                        {
                            return target.Set((int)source.AsDouble());
                        }
                        break;
                    case StorageType.Double:
                        if (source.StorageType.Equals(StorageType.Integer))
                        {
                            return target.Set((double)source.AsInteger());
                        }
                        if (source.StorageType.Equals(StorageType.Double))
                        {
                            return target.Set(source.AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (source.StorageType.Equals(StorageType.ElementId))
                        {
                            return target.Set(source.AsElementId());
                        }
                        break;
                    case StorageType.String:
                        if (source.StorageType.Equals(StorageType.String))
                        {
                            return target.Set(source.AsString());
                        }
                        return target.Set(source.AsValueString());
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Each typed overload returns false when the element has no parameter with that name. The
        /// &amp;&amp; keeps Set from being called on null; otherwise the result of Set is returned.
        /// </summary>
        public static bool SetParameterValue(this Element element, string parameterName, ElementId newValue)
        {
            var parameter = element.LookupParameter(parameterName);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetParameterValue(this Element element, string parameterName, double newValue)
        {
            var parameter = element.LookupParameter(parameterName);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetParameterValue(this Element element, string parameterName, int newValue)
        {
            var parameter = element.LookupParameter(parameterName);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetParameterValue(this Element element, string parameterName, string newValue)
        {
            var parameter = element.LookupParameter(parameterName);
            return parameter != null && parameter.Set(newValue);
        }

        /// <summary>
        /// Dispatches on the runtime type of newValue the same way SetValue does, returning false
        /// for unsupported types or a missing parameter. When the parameter exists and newValue is
        /// null, the GetType call throws NullReferenceException instead of returning false.
        /// </summary>
        public static bool SetParameterValue(this Element element, string parameterName, object newValue)
        {
            var parameter = element.LookupParameter(parameterName);
            if (parameter != null)
            {
                var value = newValue.GetType();
                if (value.Equals(typeof(int)))
                {
                    return parameter.Set((int)newValue);
                }
                if (value.Equals(typeof(double)))
                {
                    return parameter.Set((double)newValue);
                }
                if (value.Equals(typeof(string)))
                {
                    return parameter.Set((string)newValue);
                }
                if (value.Equals(typeof(ElementId)))
                {
                    return parameter.Set((ElementId)newValue);
                }
            }
            return false;
        }

        /// <summary>
        /// These overloads find the parameter by BuiltInParameter rather than by name, so the
        /// result does not depend on label language. A parameter the element lacks yields false.
        /// </summary>
        public static bool SetBuiltInParameterValue(this Element element, BuiltInParameter builtInParameter, ElementId newValue)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetBuiltInParameterValue(this Element element, BuiltInParameter builtInParameter, double newValue)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetBuiltInParameterValue(this Element element, BuiltInParameter builtInParameter, int newValue)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && parameter.Set(newValue);
        }

        public static bool SetBuiltInParameterValue(this Element element, BuiltInParameter builtInParameter, string newValue)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && parameter.Set(newValue);
        }
    }
}

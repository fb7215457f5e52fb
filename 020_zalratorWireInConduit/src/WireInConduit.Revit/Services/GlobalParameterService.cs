/*
 * Reads and writes Revit global parameters by name, wrapping each value in the ParameterValue
 * class that matches its type. GlobalParameterSetting pairs a parameter name with a default Value.
 * The setting-based getters unbox that Value as the requested type and fall back to it when the
 * parameter is missing or holds another kind of value. Booleans are stored as integers, 1 for true
 * and 0 for false, and read back as true only for 1. Every lookup lists all global parameters and
 * scans them for an exact, case-sensitive name.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class GlobalParameterService
    {
        public IList<GlobalParameter> SelectGlobalParameters(Document document)
        {
            // Builds a fresh list on every call, so each lookup by name walks all global
            // parameters again.
            return GlobalParametersManager.GetAllGlobalParameters(document)
                .Select(id => document.GetElement(id) as GlobalParameter)
                .ToList();
        }

        public GlobalParameter SelectGlobalParameter(Document document, string name)
        {
            // String.Equals here is ordinal and case-sensitive, so "Width" does not find "width".
            // The first match wins, and null means none matched.
            return SelectGlobalParameters(document)
                .FirstOrDefault(e => e.Name.Equals(name));
        }

        /// <summary>
        /// Chooses the value wrapper from the compile-time type T, not from the runtime type of
        /// value. A missing parameter, or a T other than bool, int, string, double or ElementId,
        /// leaves the document untouched.
        /// </summary>
        public void SetGlobalParameter<T>(Document document, GlobalParameterSetting global, T value)
        {
            var type = typeof(T);
            var gp = SelectGlobalParameter(document, global.Name);

            if (gp != null)
            {
                if (type.Equals(typeof(bool)))
                {
                    var valueType = (bool)Convert.ChangeType(value, typeof(bool));
                    // Writes true as 1 and false as 0, the form GetGlobalParameterBoolean reads
                    // back.
                    gp.SetValue(new IntegerParameterValue(valueType ? 1 : 0));
                    return;
                }
                if (type.Equals(typeof(int)))
                {
                    var valueType = (int)Convert.ChangeType(value, typeof(int));
                    gp.SetValue(new IntegerParameterValue(valueType));
                    return;
                }
                if (type.Equals(typeof(string)))
                {
                    var valueType = (string)Convert.ChangeType(value, typeof(string));
                    gp.SetValue(new StringParameterValue(valueType));
                    return;
                }
                if (type.Equals(typeof(double)))
                {
                    var valueType = (double)Convert.ChangeType(value, typeof(double));
                    gp.SetValue(new DoubleParameterValue(valueType));
                    return;
                }
                if (type.Equals(typeof(ElementId)))
                {
                    var valueType = (ElementId)Convert.ChangeType(value, typeof(ElementId));
                    gp.SetValue(new ElementIdParameterValue(valueType));
                    return;
                }
            }
        }

        public double GetGlobalParameterDouble(Document document, GlobalParameterSetting global)
        {
            // global.Value must hold a boxed double: a boxed int 5 throws InvalidCastException
            // when unboxed, so the setting needs 5.0.
            return GetGlobalParameterDouble(document, global.Name, (double)global.Value);
        }

        public string GetGlobalParameterString(Document document, GlobalParameterSetting global)
        {
            return GetGlobalParameterString(document, global.Name, (string)global.Value);
        }

        public int GetGlobalParameterInteger(Document document, GlobalParameterSetting global)
        {
            return GetGlobalParameterInteger(document, global.Name, (int)global.Value);
        }

        public ElementId GetGlobalParameterElementId(Document document, GlobalParameterSetting global)
        {
            return GetGlobalParameterElementId(document, global.Name, (ElementId)global.Value);
        }

        /// <summary>
        /// Dispatches on T to the typed getter, passing global.Value unboxed as T as the fallback,
        /// then converts the boxed result back to T. For any other T it returns default(T) without
        /// looking up the parameter.
        /// </summary>
        public T GetGlobalParameter<T>(Document document, GlobalParameterSetting global)
        {
            object value = null;
            var typeT = typeof(T);
            if (typeT.Equals(typeof(bool)))
            {
                value = GetGlobalParameterBoolean(document, global.Name, (bool)global.Value);
            }
            else if (typeT.Equals(typeof(int)))
            {
                value = GetGlobalParameterInteger(document, global.Name, (int)global.Value);
            }
            else if (typeT.Equals(typeof(string)))
            {
                value = GetGlobalParameterString(document, global.Name, (string)global.Value);
            }
            else if (typeT.Equals(typeof(double)))
            {
                value = GetGlobalParameterDouble(document, global.Name, (double)global.Value);
            }
            else if (typeT.Equals(typeof(ElementId)))
            {
                value = GetGlobalParameterElementId(document, global.Name, (ElementId)global.Value);
            }
            else
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value, typeT);
        }

        public double GetGlobalParameterDouble(Document document, string name, double defaultValue = 0)
        {
            // The as-cast turns a value of another kind into null. So a parameter that holds an
            // integer yields defaultValue rather than a converted number.
            return (SelectGlobalParameter(document, name)?.GetValue() as DoubleParameterValue)?.Value ?? defaultValue;
        }

        public string GetGlobalParameterString(Document document, string name, string defaultValue = "")
        {
            return (SelectGlobalParameter(document, name)?.GetValue() as StringParameterValue)?.Value ?? defaultValue;
        }

        public int GetGlobalParameterInteger(Document document, string name, int defaultValue = 0)
        {
            return (SelectGlobalParameter(document, name)?.GetValue() as IntegerParameterValue)?.Value ?? defaultValue;
        }

        public bool GetGlobalParameterBoolean(Document document, string name, bool defaultValue = false)
        {
            // Null when the parameter is missing or not integer-valued; defaultValue then applies.
            var integer = (SelectGlobalParameter(document, name)?.GetValue() as IntegerParameterValue)?.Value;
            if (integer != null)
            {
                // Only 1 reads as true; 2 or -1 read as false.
                return integer == 1;
            }
            return defaultValue;
        }

        public ElementId GetGlobalParameterElementId(Document document, string name, ElementId defaultValue = null)
        {
            return (SelectGlobalParameter(document, name)?.GetValue() as ElementIdParameterValue)?.Value ?? defaultValue;
        }

    }

    /// <summary>
    /// Name is the lookup key and Value the fallback, and Value's boxed type must match the getter
    /// used. GlobalParameterService never reads Type or Group.
    /// </summary>
    public class GlobalParameterSetting
    {
        public string Name { get; set; }
        public ForgeParameterType Type { get; set; }
        public ForgeGroupType Group { get; set; }
        public object Value { get; set; }
    }
}

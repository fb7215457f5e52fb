/*
 * Reads and writes a document's global parameters by name, translating between plain .NET values
 * and Revit's typed parameter values. Each call looks the parameter up afresh, taking the first
 * whose name matches exactly, case-sensitively. Writes do nothing when the name is not found or
 * the type argument is unsupported. Reads fall back to a default, passed in or taken from a
 * GlobalParameterSetting's Value, when the parameter is absent or holds another kind of value.
 * Booleans are stored as the integers 1 and 0.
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
            // Each id is resolved with GetElement and cast; the whole list is rebuilt on every
            // lookup.
            return GlobalParametersManager.GetAllGlobalParameters(document)
                .Select(id => document.GetElement(id) as GlobalParameter)
                .ToList();
        }
        public GlobalParameter SelectGlobalParameter(Document document, string name)
        {
            return SelectGlobalParameters(document).FirstOrDefault(d => d.Name.Equals(name));
        }

        /// <summary>
        /// Dispatches on the type argument T, not on the value's runtime type; only bool, int,
        /// string, double and ElementId are written. Setting a value changes the document, so a
        /// transaction must be open.
        /// </summary>
        public void SetGlobalParameter<T>(Document document, GlobalParameterSetting global, T value)
        {
            Type type = typeof(T);
            var gp = SelectGlobalParameter(document, global.Name);
            if (gp == null)
                return;
            if (type.Equals(typeof(bool)))
            {
                bool v = (bool)Convert.ChangeType(value, typeof(bool));
                gp.SetValue(new IntegerParameterValue(v ? 1 : 0));
                return;
            }
            if (type.Equals(typeof(int)))
            {
                int v = (int)Convert.ChangeType(value, typeof(int));
                gp.SetValue(new IntegerParameterValue(v));
                return;
            }
            if (type.Equals(typeof(string)))
            {
                string v = (string)Convert.ChangeType(value, typeof(string));
                gp.SetValue(new StringParameterValue(v));
                return;
            }
            if (type.Equals(typeof(double)))
            {
                double v = (double)Convert.ChangeType(value, typeof(double));
                gp.SetValue(new DoubleParameterValue(v));
                return;
            }
            if (type.Equals(typeof(ElementId)))
            {
                ElementId v = (ElementId)Convert.ChangeType(value, typeof(ElementId));
                gp.SetValue(new ElementIdParameterValue(v));
                return;
            }
        }

        /// <summary>
        /// These shortcuts unbox Value directly, so it must already hold exactly the matching type.
        /// For example, a boxed int in Value makes the double variant throw InvalidCastException.
        /// </summary>
        public double GetGlobalParameterDouble(Document document, GlobalParameterSetting global) => GetGlobalParameterDouble(document, global.Name, (double)global.Value);
        public string GetGlobalParameterString(Document document, GlobalParameterSetting global) => GetGlobalParameterString(document, global.Name, (string)global.Value);
        public int GetGlobalParameterInteger(Document document, GlobalParameterSetting global) => GetGlobalParameterInteger(document, global.Name, (int)global.Value);
        public ElementId GetGlobalParameterElementId(Document document, GlobalParameterSetting global) => GetGlobalParameterElementId(document, global.Name, (ElementId)global.Value);

        /// <summary>
        /// Returns default(T) for unsupported types. For supported ones the setting's Value is the
        /// fallback and is unboxed to T, so it must hold that exact type; a null Value throws for
        /// bool, int and double.
        /// </summary>
        public T GetGlobalParameter<T>(Document document, GlobalParameterSetting global)
        {
            object result = null;
            Type type = typeof(T);
            if (type.Equals(typeof(bool)))
                result = GetGlobalParameterBoolean(document, global.Name, (bool)global.Value);
            else if (type.Equals(typeof(int)))
                result = GetGlobalParameterInteger(document, global.Name, (int)global.Value);
            else if (type.Equals(typeof(string)))
                result = GetGlobalParameterString(document, global.Name, (string)global.Value);
            else if (type.Equals(typeof(double)))
                result = GetGlobalParameterDouble(document, global.Name, (double)global.Value);
            else if (type.Equals(typeof(ElementId)))
                result = GetGlobalParameterElementId(document, global.Name, (ElementId)global.Value);
            else
                return default;
            return (T)Convert.ChangeType(result, type);
        }

        public double GetGlobalParameterDouble(Document document, string name, double defaultValue = 0)
        {
            // The default is returned both when no global parameter has this name and when it
            // holds a non-double value, such as an integer.
            if (SelectGlobalParameter(document, name)?.GetValue() is DoubleParameterValue doubleParameterValue)
            {
                return doubleParameterValue.Value;
            }
            return defaultValue;
        }
        public string GetGlobalParameterString(Document document, string name, string defaultValue = "")
        {
            if (SelectGlobalParameter(document, name)?.GetValue() is StringParameterValue doubleParameterValue)
            {
                return doubleParameterValue.Value;
            }
            return defaultValue;
        }
        public int GetGlobalParameterInteger(Document document, string name, int defaultValue = 0)
        {
            if (SelectGlobalParameter(document, name)?.GetValue() is IntegerParameterValue integerParameterValue)
            {
                return integerParameterValue.Value;
            }
            return defaultValue;
        }

        public bool GetGlobalParameterBoolean(Document document, string name, bool defaultValue = false)
        {
            if (SelectGlobalParameter(document, name)?.GetValue() is IntegerParameterValue integerParameterValue)
            {
                // Only exactly 1 reads as true; 0, 2 and -1 all give false.
                return integerParameterValue.Value == 1;
            }
            return defaultValue;
        }

        public ElementId GetGlobalParameterElementId(Document document, string name, ElementId defaultValue = null)
        {
            if (SelectGlobalParameter(document, name)?.GetValue() is ElementIdParameterValue elementIdParameterValue)
            {
                return elementIdParameterValue.Value;
            }
            return defaultValue;
        }
    }
}

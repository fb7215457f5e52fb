/*
 * Adapts a Revit GlobalParameter to CircuitParameterHelpers.IParameterBinding, exposing its name
 * and an untyped value. Reads unwrap the stored ParameterValue into a boxed double, string, int or
 * ElementId. Writes choose the ParameterValue kind from the runtime type of the assigned object.
 * Every write first clears any formula, and exceptions from either step are swallowed, so callers
 * get no sign of failure.
 */
using Autodesk.Revit.DB;
using System;

namespace GlobalParameterBindings
{
    internal class ParameterAdapter : CircuitParameterHelpers.IParameterBinding
    {
        private GlobalParameter globalParameter;
        public ParameterAdapter(Autodesk.Revit.DB.GlobalParameter d)
        {
            this.SetGlobalParameter(d);
        }

        private Autodesk.Revit.DB.GlobalParameter GetGlobalParameter()
        {
            return globalParameter;
        }

        private void SetGlobalParameter(Autodesk.Revit.DB.GlobalParameter d)
        {
            globalParameter = d;
        }

        private ParameterValue GetParameterValue()
        {
            return GetGlobalParameter().GetValue();
        }

        public string Name
        {
            get
            {
                return GetGlobalParameter().Name;
            }
        }

        /// <summary>
        /// Returns null when the stored value is none of the four known kinds. Each check calls
        /// GetValue again.
        /// </summary>
        public object Value
        {
            get
            {
                if (GetParameterValue() is DoubleParameterValue e)
                {
                    return e.Value;
                }
                if (GetParameterValue() is StringParameterValue j)
                {
                    return j.Value;
                }
                if (GetParameterValue() is IntegerParameterValue i)
                {
                    return i.Value;
                }
                if (GetParameterValue() is ElementIdParameterValue c)
                {
                    return c.Value;
                }
                return null;
            }
            // Clearing the formula has its own try, so a failure there still lets the write run.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                }
                catch { }

                try
                {

                    // The type match is exact. A long, float or bool is not converted: it falls to
                    // the ParameterValue cast, which throws and is swallowed. A null value throws
                    // here and is also swallowed.
                    Type type = value.GetType();

                    if (type.Equals(typeof(int)))
                    {
                        GetGlobalParameter().SetValue(new IntegerParameterValue((int)value));
                    }
                    else if (type.Equals(typeof(double)))
                    {
                        GetGlobalParameter().SetValue(new DoubleParameterValue((double)value));
                    }
                    else if (type.Equals(typeof(string)))
                    {
                        GetGlobalParameter().SetValue(new StringParameterValue((string)value));
                    }
                    else if (type.Equals(typeof(ElementId)))
                    {
                        GetGlobalParameter().SetValue(new ElementIdParameterValue((ElementId)value));
                    }
                    else
                    {
                        // Lets callers pass a ready-made ParameterValue, such as a
                        // DoubleParameterValue, directly.
                        GetGlobalParameter().SetValue((ParameterValue)value);
                    }
                }
                catch { }
            }
        }
    }
}

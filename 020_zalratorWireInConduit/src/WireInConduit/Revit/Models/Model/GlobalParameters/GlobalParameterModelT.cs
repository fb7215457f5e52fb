/*
 * Wraps one Revit global parameter and exposes its value as a plain object. Reads unwrap whichever
 * ParameterValue subtype the parameter holds, and writes pick a ParameterValue subtype from the
 * runtime type of the object given. Both directions go to the document on every access, and no
 * value is cached here.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    internal class GlobalParameterModelT : IGlobalParameterModel
    {
        public GlobalParameterModelT(GlobalParameter globalParameter)
        {
            GlobalParameter = globalParameter;
        }

        private GlobalParameter GlobalParameter { get; set; }
        /// <summary>
        /// Calls GetValue each time it is read, so the Value getter may query the parameter up to
        /// four times while testing types.
        /// </summary>
        private ParameterValue ParameterValue => GlobalParameter.GetValue();
        public string Name => GlobalParameter.Name;
        public object Value
        {
            get
            {
                if (ParameterValue is DoubleParameterValue doubleValue)
                {
                    return doubleValue.Value;
                }
                if (ParameterValue is StringParameterValue stringValue)
                {
                    return stringValue.Value;
                }
                if (ParameterValue is IntegerParameterValue integerValue)
                {
                    return integerValue.Value;
                }
                if (ParameterValue is ElementIdParameterValue elementIdValue)
                {
                    // An element reference comes back as an ElementId, not as the element itself.
                    return elementIdValue.Value;
                }
                // Any other kind of stored value reads as null.
                return null;
            }

            set
            {
                // Clears any formula so that a fixed value can be set. It has its own try, so the
                // value write below is still attempted if clearing fails.
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                }
                catch { }

                try
                {
                    // Dispatch is on the exact runtime type: a boxed int becomes an
                    // IntegerParameterValue, and any unmatched object must already be a
                    // ParameterValue. A null value, a failed cast or a failed write is swallowed,
                    // which leaves the parameter as it was apart from the cleared formula.
                    Type type = value.GetType();
                    if (type.Equals(typeof(int)))
                    {
                        GlobalParameter.SetValue(new IntegerParameterValue((int)value));
                    }
                    else if (type.Equals(typeof(double)))
                    {
                        GlobalParameter.SetValue(new DoubleParameterValue((double)value));
                    }
                    else if (type.Equals(typeof(string)))
                    {
                        GlobalParameter.SetValue(new StringParameterValue((string)value));
                    }
                    else if (type.Equals(typeof(ElementId)))
                    {
                        GlobalParameter.SetValue(new ElementIdParameterValue((ElementId)value));
                    }
                    else
                    {
                        GlobalParameter.SetValue((ParameterValue)value);
                    }

                }
                catch { }
            }
        }
    }
}

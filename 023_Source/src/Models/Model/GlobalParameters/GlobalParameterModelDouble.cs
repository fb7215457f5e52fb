/*
 * Presents a double global parameter in display units. The constructor asks UtilUnits for a
 * conversion factor and a unit label for the parameter's definition. Reads multiply the stored
 * value by the factor, writes divide by it, and ToString appends the label.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelDouble : GlobalParameterModel
    {
        private double m_factor = 1;
        private string m_label = "";
        public GlobalParameterModelDouble(GlobalParameter globalParameter) : base(globalParameter)
        {
            Document doc = globalParameter.Document;
            // If either unit call throws, the defaults stay (factor 1, empty label) and the raw
            // stored number is shown. A throw from the first call also skips the label call.
            try
            {
                SetFactor(zalrator.WireInConduit.Extensions.UtilUnits.UnitsConvertFactor(doc, globalParameter.GetDefinition()));
                SetLabel(zalrator.WireInConduit.Extensions.UtilUnits.UnitsConvertLabel(doc, globalParameter.GetDefinition()));
            }
            catch { }
        }


        private double GetFactor()
        {
            return m_factor;
        }

        private void SetFactor(double d)
        {
            m_factor = d;
        }

        private string GetLabel()
        {
            return m_label;
        }

        private void SetLabel(string d)
        {
            m_label = d;
        }

        public Type ValueType => this.Value.GetType();

        /// <summary>
        /// With label "mm" and Value 3 this gives "3mm". There is no separator between number and
        /// label.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}", Value, GetLabel());
        }

        /// <summary>
        /// With factor 2, a stored 1.5 reads as 3, and assigning 3 stores 1.5. A stored value that
        /// is not a double reads as 0.
        /// </summary>
        public double Value
        {
            get
            {
                double d = 0;
                if (base.GetGlobalParameter().GetValue() is DoubleParameterValue k)
                {
                    d = k.Value * this.GetFactor();
                }
                return d;
            }
            set
            {
                try
                {
                    // The formula is cleared before the new value is written. Both calls share one
                    // try, so a failed clear skips the write, and no error reaches the caller.
                    base.GetGlobalParameter().SetFormula("");
                    base.GetGlobalParameter().SetValue(new DoubleParameterValue(value / this.GetFactor()));
                }
                catch { }
            }
        }
    }
}

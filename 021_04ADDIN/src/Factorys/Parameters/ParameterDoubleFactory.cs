/*
 * Wraps a double parameter so callers read and write in units scaled by a factor from UtilUnits,
 * while the parameter itself stores raw values.
 */
using System;
using zalrator.WireInConduit.Extensions;
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;

namespace zalrator.WireInConduit.Factorys.Parameters
{
    /// <summary>
    /// Factory Class for <seealso cref="Parameter"/> to store <seealso langword="double"/> value
    /// <para>If element is not Null: Get Unit Factor</para>
    /// </summary>
    public class ParameterDoubleFactory : ParameterFactory<double>
    {
        /// <summary>
        /// Stays 1.0, meaning no scaling, when no parameter is found.
        /// </summary>
        private double Factor { get; set; } = 1.0;

        public ParameterDoubleFactory(Parameter parameter) : base(parameter) { if (!(parameter is null)) SetUnit(); }
        public ParameterDoubleFactory(Element element, BuiltInParameter builtInParameter) : base(element, builtInParameter) { SetUnit(); }
        public ParameterDoubleFactory(Element element, Definition definition) : base(element, definition) { SetUnit(); }
        public ParameterDoubleFactory(Element element, Guid guid) : base(element, guid) { SetUnit(); }
        public ParameterDoubleFactory(Element element, string name) : base(element, name) { SetUnit(); }

        /// <summary>
        /// Reads Element.Document before checking Parameter, so Element must be set.
        /// </summary>
        public void SetUnit()
        {
            var doc = Element.Document;
            if (!(Parameter is null))
            {
                Factor = UtilUnits.UnitsConvertFactor(doc, Parameter.Definition);
            }
        }

        public override void SetValue(double value)
        {
            // Divides on write and multiplies on read; with Factor 2, SetValue(10) stores 5, and
            // GetValue then returns 10.
            base.SetValue(value / Factor);
        }

        public override double GetValue()
        {
            var value = base.GetValue();
            return value * Factor;
        }
    }
}

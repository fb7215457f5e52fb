/*
 * Wraps a numeric parameter so callers read and write it in a scaled unit. The base class handles
 * storage, and this subclass multiplies on read and divides on write by a factor that UtilUnits
 * supplies at construction or when SetUnit runs. When no parameter is found, the factor stays 1,
 * so values pass unchanged into the base class's in-memory fallback.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;

namespace zalrator.WireInConduit.Factorys.Parameters
{
    public class ParameterDoubleFactory : ParameterFactory<double>
    {
        private double Unit { get; set; } = 1;
        public ParameterDoubleFactory(Parameter parameter) : base(parameter)
        {
            if (parameter != null)
                Unit = UtilUnits.UnitsConvertFactor(parameter.Element.Document, parameter.Definition);
        }
        public ParameterDoubleFactory(Element element, BuiltInParameter builtInParameter) : base(element, builtInParameter)
        {
            SetUnit();
        }
        public ParameterDoubleFactory(Element element, Definition definition) : base(element, definition)
        {
            SetUnit();
        }
        public ParameterDoubleFactory(Element element, System.Guid guid) : base(element, guid)
        {
            SetUnit();
        }
        public ParameterDoubleFactory(Element element, string name) : base(element, name)
        {
            SetUnit();
        }
        public void SetUnit()
        {
            var document = Element.Document;
            if(Parameter != null)
                Unit = UtilUnits.UnitsConvertFactor(document, Parameter.Definition);
        }
        /// <summary>
        /// Round trip with a factor of 2: writing 10 stores 5, and reading a stored 5 returns 10.
        /// </summary>
        public override void SetValue(double value)
        {
            base.SetValue((value / Unit));
        }
        public override double GetValue()
        {
            return base.GetValue() * Unit;
        }
    }
}

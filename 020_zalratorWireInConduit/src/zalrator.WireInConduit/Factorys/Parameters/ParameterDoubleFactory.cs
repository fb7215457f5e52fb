/*
 * Wraps a Revit parameter that holds doubles and scales values by a unit factor. GetValue
 * multiplies the stored value by Factor, and SetValue divides by it before storing. Factor starts
 * at 1.0 and is replaced by UtilUnits.UnitsConvertFactor once a parameter is found.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System;

namespace zalrator.WireInConduit.Factorys.Parameters;
public class ParameterDoubleFactory : ParameterFactory<double>
{
    /// <summary>
    /// Stays 1.0 when no parameter was found, so values then pass through unscaled.
    /// </summary>
    private double Factor { get; set; } = 1.0;

    public ParameterDoubleFactory(Parameter parameter) : base(parameter)
    {
        if (parameter != null)
            this.Factor = UtilUnits.UnitsConvertFactor(parameter.Element.Document, parameter.Definition);
    }

    public ParameterDoubleFactory(Element element, BuiltInParameter builtInParameter) : base(element, builtInParameter)
    {
        SetUnit();
    }

    public ParameterDoubleFactory(Element element, Definition definition) : base(element, definition)
    {
        SetUnit();
    }

    public ParameterDoubleFactory(Element element, Guid guid) : base(element, guid)
    {
        SetUnit();
    }

    public ParameterDoubleFactory(Element element, string name) : base(element, name)
    {
        SetUnit();
    }

    public void SetUnit()
    {
        // Element is assigned by the base constructor, so this runs only after the base lookup has
        // finished.
        var document = Element.Document;
        if (Parameter != null)
            this.Factor = UtilUnits.UnitsConvertFactor(document, Parameter.Definition);
    }

    public override void SetValue(double value)
    {
        // With Factor 2, setting 10 stores 5, and GetValue reads 5 back as 5 * 2 = 10.
        base.SetValue(value / Factor);
    }

    public override double GetValue()
    {
        return base.GetValue() * Factor;
    }
}

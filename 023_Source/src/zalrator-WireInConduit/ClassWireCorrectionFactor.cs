/*
 * Serializable copy of a Revit wire correction factor: the factor and the temperature it applies
 * to.
 */
using System;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireCorrectionFactor
{
    private double factor;

    private double temperature;

    public double Factor
    {
        get
        {
            return this.factor;
        }
        set
        {
            this.factor = value;
        }
    }

    public double Temperature
    {
        get
        {
            return this.temperature;
        }
        set
        {
            this.temperature = value;
        }
    }

    /// <summary>
    /// The long temperature is stored as a double.
    /// </summary>
    public ClassWireCorrectionFactor Set(double factor, long temperature)
    {
        this.Factor = factor;
        this.Temperature = temperature;
        return this;
    }

    /// <summary>
    /// Each property is read in its own try block, so a throw on one still copies the other. The
    /// failed field keeps its old value, which is 0 on a new instance.
    /// </summary>
    public ClassWireCorrectionFactor Set(CorrectionFactor value)
    {
        try
        {
            this.Factor = value.Factor;
        }
        catch (Exception)
        {
        }

        try
        {
            this.Temperature = value.GetTemperature();
        }
        catch (Exception)
        {
        }

        return this;
    }
}

/*
 * Serializable copy of a Revit wire size: its size text, its ampacity as a whole number and its
 * diameter.
 */
using System;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireSize
{
    private string size;

    private long ampacity;

    private double diameter;

    public string Size
    {
        get
        {
            return this.size;
        }
        set
        {
            this.size = value;
        }
    }

    public long Ampacity
    {
        get
        {
            return this.ampacity;
        }
        set
        {
            this.ampacity = value;
        }
    }

    public double Diameter
    {
        get
        {
            return this.diameter;
        }
        set
        {
            this.diameter = value;
        }
    }

    /// <summary>
    /// Only the ampacity read is guarded. A fractional ampacity is truncated, so 25.9 becomes 25,
    /// and a failed read leaves the value unchanged. A failure reading Size or Diameter propagates.
    /// </summary>
    public ClassWireSize Set(WireSize value)
    {
        this.Size = value.Size;
        try
        {
            this.Ampacity = (long)value.Ampacity;
        }
        catch (Exception)
        {
        }

        this.Diameter = value.Diameter;
        return this;
    }
}

/*
 * Serializable copy of a Revit ground conductor size: its size text and its ampacity as a whole
 * number.
 */
using System;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireGroundSize
{
    private string size;

    private long ampacity;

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

    /// <summary>
    /// The cast drops any fraction, so 30.7 becomes 30. If reading Ampacity throws, it keeps its
    /// previous value.
    /// </summary>
    public ClassWireGroundSize Set(GroundConductorSize value)
    {
        this.Size = value.ConductorSize;
        try
        {
            this.Ampacity = (long)value.Ampacity;
        }
        catch (Exception)
        {
        }

        return this;
    }
}

using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Electrical.MaterialSize;

/// <summary>
/// Values keys are an insulation name, optionally ending in "-N" for the circuit level;
/// ParseInsulation splits them.
/// </summary>
public sealed class SizeData
{
    /// <summary>
    /// Size of the wire
    /// </summary>
    public string Size { get; set; }
    /// <summary>
    /// Size dictionary with circuits and values
    /// </summary>
    public Dictionary<string, double> Values { get; set; }
}

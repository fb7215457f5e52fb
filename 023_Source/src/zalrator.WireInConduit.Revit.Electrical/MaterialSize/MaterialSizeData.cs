using System.Collections.Generic;
namespace zalrator.WireInConduit.Revit.Electrical.MaterialSize;
/// <summary>
/// One wire table per material, temperature and insulation combination. Each of these fields may
/// hold several '|'-separated options, which FindMaterialSize matches.
/// </summary>
public sealed class MaterialSizeData
{
    /// <summary>
    /// Material of the wire
    /// </summary>
    public string Material { get; set; }
    /// <summary>
    /// Temperature of the wire
    /// </summary>
    public string Temperature { get; set; }
    /// <summary>
    /// Insulation of the wire
    /// </summary>
    public string Insulation { get; set; }

    /// <summary>
    /// Sizes of the wire
    /// </summary>
    public List<SizeData> Sizes { get; set; }
    /// <summary>
    /// The three fields are joined by single spaces. A null field leaves an extra space.
    /// </summary>
    public override string ToString() => $"{Material} {Temperature} {Insulation}";
}

/*
 * Holds one cable definition: a display name, free-text comments, and a count plus a size string
 * for each of the hot, neutral, ground and other conductors; ToString returns only the name.
 */
namespace zalrator.WireInConduit.Revit.Electrical.CableSizes;
public class CableSizeData
{
    public string Name { get; set; }
    public string Comments { get; set; }

    public int NumberOfHotConductors { get; set; }
    public string HotConductorSize { get; set; }

    public int NumberOfNeutralConductors { get; set; }
    public string NeutralConductorSize { get; set; }

    public int NumberOfGroundConductors { get; set; }
    public string GroundConductorSize { get; set; }

    public int NumberOfOtherConductors { get; set; }
    public string OtherConductorSize { get; set; }
    public override string ToString() => Name;
}

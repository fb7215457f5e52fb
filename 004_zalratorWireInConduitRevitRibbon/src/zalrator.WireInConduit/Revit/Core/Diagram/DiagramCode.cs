namespace zalrator.WireInConduit.Revit.Core.Diagram
{
    /// <summary>
    /// Symbol of a single-line diagram: each (but Null, an empty cell) is drawn with the family "WireInConduit Diagram " + its name
    /// </summary>
    public enum DiagramCode
    {
        Null,
        Dash,
        Di,
        Dps,
        DpsWire,
        Dr,
        DrDi,
        Ground,
        In,
        Info,
        Out,
        Point,
        Space,
        Spare,
        Wire
    }
}

namespace zalrator.CircuitName.Models
{
    public interface ILoadClassificationModel
    {
        string Name { get; }
        string Abbreviation { get; set; }
        string Type { get; }
        string ToolTip { get; set; }
    }
}

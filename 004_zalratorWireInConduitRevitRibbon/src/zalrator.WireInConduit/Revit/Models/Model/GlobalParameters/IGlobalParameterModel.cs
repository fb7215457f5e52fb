namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    /// <summary>
    /// A global parameter by name with its value (GlobalParameterModelT)
    /// </summary>
    internal interface IGlobalParameterModel
    {
        string Name { get; }
        object Value { get; set; }
    }
}

using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.CircuitName.Models
{
    public interface IElectricalEquipmentModel
    {
        ElementId Id { get; }
        string Name { get; set; }
        string Supply { get; }
        string Level { get; }
        string Type { get; }
        string Prefix { get; set; }
        string Separator { get; set; }
        CircuitNamingModel Naming { get; set; }
        List<CircuitNamingModel> Namings { get; }
    }
}

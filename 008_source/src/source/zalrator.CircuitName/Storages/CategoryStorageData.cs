using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.CircuitName.Storages
{
    public class CategoryStorageData
    {
        public Dictionary<BuiltInCategory, string> Categories { get; set; } = new Dictionary<BuiltInCategory, string>();
        public Dictionary<ElectricalSystemType, string> SystemTypes { get; set; } = new Dictionary<ElectricalSystemType, string>();
        public Dictionary<CircuitType, string> CircuitTypes { get; set; } = new Dictionary<CircuitType, string>();
    }
}

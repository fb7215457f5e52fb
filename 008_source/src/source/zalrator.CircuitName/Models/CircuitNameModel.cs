/*
 * Collects the rows for circuit naming. Each Add overload wraps a Revit value or element in the
 * matching model and appends it to Classification. The exception is the FamilyInstance overload,
 * which fills Panel instead.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.CircuitName.Models
{
    public class CircuitNameModel
    {
        /// <summary>
        /// Holds different kinds of classification rows behind one interface, kept in the order
        /// they were added.
        /// </summary>
        public List<ILoadClassificationModel> Classification { get; set; } = new List<ILoadClassificationModel>();
        public List<IElectricalEquipmentModel> Panel { get; set; } = new List<IElectricalEquipmentModel>();

        public void Add(Document document, ElectricalSystemType electricalSystemType)
        {
            Classification.Add(new SystemTypeClassificationModel(document, electricalSystemType));
        }
        public void Add(Document document, CircuitType circuitType)
        {
            Classification.Add(new CircuitTypeClassificationModel(document, circuitType));
        }
        public void AddCategory(Document document, BuiltInCategory category)
        {
            Classification.Add(new CategoryClassificationModel(document, category));
        }

        public void Add(FamilyInstance familyInstance)
        {
            // Each equipment model works out the panel's current naming choice when it is
            // constructed.
            Panel.Add(new ElectricalEquipmentModel(familyInstance));
        }
        public void Add(ElectricalLoadClassification electricalLoadClassification)
        {
            Classification.Add(new LoadClassificationModel(electricalLoadClassification));
        }
    }
}

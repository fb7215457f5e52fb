// Part of the stand-in for Autodesk Revit: the system type of an electrical connector, a circuit's slot in its panel
// (connecting a circuit to a panel gives it the panel's first free slot as its start slot and circuit number;
// disconnecting frees it) and taking elements out of a circuit. JSON (on a connector): "domain": "DomainElectrical", "systemType": "Data". A connector of a circuit has the
// circuit's system type; an electrical connector the model gives no system type is a power connector.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        internal Electrical.ElectricalSystemType? electricalSystemType;

        public Electrical.ElectricalSystemType ElectricalSystemType
        {
            get
            {
                if (Domain != Domain.DomainElectrical) throw new Exceptions.InvalidOperationException("The connector is not an electrical connector.");
                return Owner is Electrical.ElectricalSystem system ? system.SystemType : electricalSystemType ?? Electrical.ElectricalSystemType.PowerCircuit;
            }
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class ElectricalSystem
    {
        void TakeSlot()
        {
            var taken = Document.Elements.OfType<ElectricalSystem>().Where(s => s != this && s.baseEquipmentId == baseEquipmentId).Select(s => s.StartSlot).ToList();
            var slot = 1;
            while (taken.Contains(slot)) slot++;
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT, slot);
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER, slot.ToString());
        }

        void FreeSlot()
        {
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_START_SLOT, 0);
            Set(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER, "");
        }

        /// <summary>Takes the elements out of the circuit (a circuit may be left without elements).</summary>
        public void RemoveFromCircuit(ElementSet components)
        {
            Document.EnsureModifiable();
            var ids = components.Select(e => e.Id).Where(memberIds.Contains).ToList();
            if (ids.Count == 0) throw new Exceptions.ArgumentException("The elements are not in the circuit.");
            var old = memberIds.ToList();
            memberIds.RemoveAll(ids.Contains);
            Document.Record(() => { memberIds.Clear(); memberIds.AddRange(old); });
            Document.Modified(this);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.ElementSet NewElementSet() => new DB.ElementSet();
    }
}

// Part of the stand-in for Autodesk Revit: MEP systems (a base equipment and member elements) and the MEP model of a
// family instance, which finds the systems the instance belongs to or feeds.
// JSON: {"class":"MEPSystem"|"ElectricalSystem", "baseEquipment": id, "elements": [ids]}
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class MEPSystem : Element
    {
        internal ElementId baseEquipmentId = ElementId.InvalidElementId;
        internal readonly List<ElementId> memberIds = new List<ElementId>();

        public FamilyInstance BaseEquipment => Document?.GetElement(baseEquipmentId) as FamilyInstance;

        public ElementSet Elements
        {
            get
            {
                var set = new ElementSet();
                foreach (var id in memberIds)
                    if (Document?.GetElement(id) is Element e) set.Insert(e);
                return set;
            }
        }

        public bool IsEmpty => memberIds.Count == 0;

        internal override void ReadJson(JObject json)
        {
            if (json["baseEquipment"] != null) baseEquipmentId = new ElementId((long)json["baseEquipment"]);
            foreach (var id in json["elements"] ?? new JArray()) memberIds.Add(new ElementId((long)id));
        }

        internal override void WriteJson(JObject json)
        {
            json["baseEquipment"] = baseEquipmentId.Value;
            json["elements"] = new JArray(memberIds.Select(i => i.Value));
        }
    }

    public partial class MEPModel
    {
        internal MEPModel(FamilyInstance owner) { Owner = owner; }
        internal FamilyInstance Owner { get; }

        /// <summary>The electrical systems the instance is a member of or the panel of.</summary>
        public ISet<Electrical.ElectricalSystem> GetElectricalSystems() =>
            new HashSet<Electrical.ElectricalSystem>(Systems().Where(s => s.memberIds.Contains(Owner.Id) || s.baseEquipmentId == Owner.Id));

        /// <summary>The electrical systems the instance feeds as their panel.</summary>
        public ISet<Electrical.ElectricalSystem> GetAssignedElectricalSystems() =>
            new HashSet<Electrical.ElectricalSystem>(Systems().Where(s => s.baseEquipmentId == Owner.Id));

        IEnumerable<Electrical.ElectricalSystem> Systems() => Owner.Document?.Elements.OfType<Electrical.ElectricalSystem>() ?? Enumerable.Empty<Electrical.ElectricalSystem>();
    }
}

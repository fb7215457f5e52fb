// Part of the stand-in for Autodesk Revit: distribution systems. A panel's distribution system is the element its
// RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM parameter names.
// JSON: {"class":"DistributionSysType","name":"220/380 Wye","numWires":4,"electricalPhase":"ThreePhase","electricalPhaseConfiguration":"Wye"}.
using System;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalPhase { SinglePhase = 1, ThreePhase = 3 }
    public enum ElectricalPhaseConfiguration { Undefined = 0, Wye = 1, Delta = 2 }

    public partial class DistributionSysType : ElementType
    {
        public int NumWires { get; set; } = 4;
        public ElectricalPhase ElectricalPhase { get; set; } = ElectricalPhase.ThreePhase;
        public ElectricalPhaseConfiguration ElectricalPhaseConfiguration { get; set; } = ElectricalPhaseConfiguration.Wye;

        internal override void ReadJson(JObject json)
        {
            base.ReadJson(json);
            NumWires = (int?)json["numWires"] ?? NumWires;
            if (json["electricalPhase"] != null) ElectricalPhase = (ElectricalPhase)Enum.Parse(typeof(ElectricalPhase), (string)json["electricalPhase"]);
            if (json["electricalPhaseConfiguration"] != null) ElectricalPhaseConfiguration = (ElectricalPhaseConfiguration)Enum.Parse(typeof(ElectricalPhaseConfiguration), (string)json["electricalPhaseConfiguration"]);
        }

        internal override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            json["numWires"] = NumWires;
            json["electricalPhase"] = ElectricalPhase.ToString();
            json["electricalPhaseConfiguration"] = ElectricalPhaseConfiguration.ToString();
        }
    }

    public partial class ElectricalEquipment
    {
        public DistributionSysType DistributionSystem
        {
            get => Owner.Document.GetElement(Owner.get_Parameter(BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM)?.AsElementId() ?? ElementId.InvalidElementId) as DistributionSysType;
            set => Owner.get_Parameter(BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM).Set(value?.Id ?? ElementId.InvalidElementId);
        }
    }
}

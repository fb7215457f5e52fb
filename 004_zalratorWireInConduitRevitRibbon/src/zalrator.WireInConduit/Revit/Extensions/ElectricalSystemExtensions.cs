using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class ElectricalSystemExtensions
    {
        /// <summary>
        /// Number of neutral conductors, zero when the circuit has none (Revit throws for circuits without neutral)
        /// </summary>
        public static int GetNeutralConductorsNumber(this ElectricalSystem electricalSystem)
        {
            try
            {
                return electricalSystem.NeutralConductorsNumber;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The wire type of the circuit, null when it has none
        /// </summary>
        public static WireType GetWireType(this ElectricalSystem electricalSystem)
        {
            try
            {
                return electricalSystem.WireType;
            }
            catch
            {
                return null;
            }
        }

        public static string WireTypeName(this ElectricalSystem electricalSystem)
        {
            return electricalSystem.GetWireType()?.Name;
        }

        /// <summary>
        /// The conduit or cable tray that stands for its run (the first of the run), else the element
        /// </summary>
        public static ElementId GetElementFirstRunId(this Element element)
        {
            if (element is CableTrayConduitBase cableTrayConduit && cableTrayConduit.RunId != ElementId.InvalidElementId)
            {
                var runId = cableTrayConduit.RunId;
                return new FilteredElementCollector(element.Document)
                    .OfClass(typeof(CableTrayConduitBase))
                    .Cast<CableTrayConduitBase>()
                    .Where(e => e.RunId == runId)
                    .Select(e => e.Id)
                    .DefaultIfEmpty(element.Id)
                    .Min();
            }
            return element.Id;
        }

        public static string TagMaterialNameParameter(this WireType wireType) => new SharedTagMaterialName().GetValue(wireType);
        public static bool GroundLightingDevicesParameter(this WireType wireType) => new SharedGroundLightingDevices().GetValue(wireType);
        public static bool GroundLightingFixturesParameter(this WireType wireType) => new SharedGroundLightingFixtures().GetValue(wireType);
        public static bool GroundElectricalFixturesParameter(this WireType wireType) => new SharedGroundElectricalFixtures().GetValue(wireType);
        public static bool GroundElectricalEquipmentParameter(this WireType wireType) => new SharedGroundElectricalEquipment().GetValue(wireType);

        /// <summary>
        /// True when the circuit carries a ground conductor: its wire type grounds the category of one of its loads
        /// (lighting devices, lighting fixtures, electrical fixtures, electrical equipment: the wire type's ground
        /// parameters), and a load of any other category is grounded
        /// </summary>
        public static bool HasGroundParameter(this ElectricalSystem electricalSystem)
        {
            var wireType = electricalSystem.GetWireType();
            if (wireType is null) return true;
            return electricalSystem.Elements.Cast<Element>().Any(element =>
            {
                switch ((BuiltInCategory)(element.Category?.Id.IntegerValue ?? -1))
                {
                    case BuiltInCategory.OST_LightingDevices: return wireType.GroundLightingDevicesParameter();
                    case BuiltInCategory.OST_LightingFixtures: return wireType.GroundLightingFixturesParameter();
                    case BuiltInCategory.OST_ElectricalFixtures: return wireType.GroundElectricalFixturesParameter();
                    case BuiltInCategory.OST_ElectricalEquipment: return wireType.GroundElectricalEquipmentParameter();
                    default: return true;
                }
            });
        }
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class CableTypeExtension
    {
        /// <summary>
        /// The cable sizes of the cable type, each with whether it is usable on it
        /// </summary>
        public static CableTypeSizeInfo CableSizeInfo(this CableType cableType)
        {
            return new CableTypeSizeInfo(cableType);
        }

        /// <summary>
        /// One cable type for each conductor material that has none, with every cable size of the document usable
        /// on it; returns the cable types of the document
        /// </summary>
        public static IList<CableType> CreateAndConductorSizes(Document document)
        {
            var cableTypes = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(CableType))
                .OfType<CableType>()
                .ToList();

            var conductorMaterials = new FilteredElementCollector(document)
                .OfClass(typeof(ConductorMaterial))
                .OfType<ConductorMaterial>()
                .ToList();

            foreach (var conductorMaterial in conductorMaterials)
            {
                if (cableTypes.Any(e => e.GetConductorMaterial()?.Id == conductorMaterial.Id))
                    continue;

                var cableType = CableType.Create(document);
                cableType.SetConductorMaterial(conductorMaterial);
                foreach (var cableSize in cableType.GetAllCableSizes())
                    cableType.SetCableSizeUsable(cableSize.Id, true);
                cableTypes.Add(cableType);
            }

            return cableTypes;
        }

        public static string TagMaterialNameParameter(this CableType cableType) => new SharedTagMaterialName().GetValue(cableType);
        public static void TagMaterialNameParameter(this CableType cableType, string value) => new SharedTagMaterialName().Get(cableType).SetValue(value);
        public static bool ShareGroundConductorParameter(this CableType cableType) => new SharedShareGroundConductor().GetValue(cableType);
        public static void ShareGroundConductorParameter(this CableType cableType, bool value) => new SharedShareGroundConductor().Get(cableType).SetValue(value);
        public static bool GroundLightingDevicesParameter(this CableType cableType) => new SharedGroundLightingDevices().GetValue(cableType);
        public static void GroundLightingDevicesParameter(this CableType cableType, bool value) => new SharedGroundLightingDevices().Get(cableType).SetValue(value);
        public static bool GroundLightingFixturesParameter(this CableType cableType) => new SharedGroundLightingFixtures().GetValue(cableType);
        public static void GroundLightingFixturesParameter(this CableType cableType, bool value) => new SharedGroundLightingFixtures().Get(cableType).SetValue(value);
        public static bool GroundElectricalFixturesParameter(this CableType cableType) => new SharedGroundElectricalFixtures().GetValue(cableType);
        public static void GroundElectricalFixturesParameter(this CableType cableType, bool value) => new SharedGroundElectricalFixtures().Get(cableType).SetValue(value);
        public static bool GroundElectricalEquipmentParameter(this CableType cableType) => new SharedGroundElectricalEquipment().GetValue(cableType);
        public static void GroundElectricalEquipmentParameter(this CableType cableType, bool value) => new SharedGroundElectricalEquipment().Get(cableType).SetValue(value);
    }
}

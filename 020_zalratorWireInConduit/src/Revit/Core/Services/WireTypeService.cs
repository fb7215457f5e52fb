/*
 * Creates, purges and describes electrical wire types, and deletes wire instances, through the
 * document's ElectricalSetting. CreateWireType takes every wire type property from the first
 * available material, temperature rating, insulation and conduit type. Because First throws when a
 * sequence is empty, creation fails if any of those collections is empty.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using System.Linq;

namespace zalrator.WireInConduit.Services
{
    public class WireTypeService
    {
        public WireType CreateWireType(Document document, string name)
        {
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            // Appends a counter until the name is unused, e.g. with Cu and Cu 2 already taken, a
            // request for Cu yields Cu 3.
            int count = 2;
            string nameOld = name;
            while (UtilElectricalWireMaterial.GetWireTypes(electricalSetting).Where(w => w.Name.Equals(name)).Any())
                name = $"{nameOld} {count++}";

            WireMaterialType wireMaterialType = UtilElectricalWireMaterial.GetWireMaterialTypes(electricalSetting).First();
            TemperatureRatingType temperatureRatingType = UtilElectricalWireMaterial.GetTemperatureRatings(wireMaterialType).First();
            InsulationType insulationType = UtilElectricalWireMaterial.GetInsulationTypes(temperatureRatingType).First();
            WireSize wireSize = UtilElectricalWireMaterial.GetMaxWireSize(temperatureRatingType);
            double resistance = 1;
            bool ground = true;
            NeutralMode mode = NeutralMode.DN_Load;
            WireConduitType wireConduitType = UtilElectricalWireMaterial.WireConduitTypes(electricalSetting).First();

            return electricalSetting.AddWireType(name, wireMaterialType, temperatureRatingType, insulationType, wireSize, resistance, ground, mode, wireConduitType);
        }

        public void PurgeWireTypes(Document document)
        {
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            foreach (WireType wireType in UtilElectricalWireMaterial.GetWireTypes(electricalSetting))
            {
                // Only types not in use are removed, so types still assigned to wires survive.
                if (!wireType.IsInUse)
                    electricalSetting.RemoveWireType(wireType);
            }
        }

        public void PurgeWires(Document document)
        {
            // Collects every wire in the document; Delete is skipped when there are none.
            var elements = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_Wire)
                .ToElementIds();
            if (elements.Any())
                document.Delete(elements);
        }

        /// <summary>
        /// Writes the description into the wire type's RBS_WIRE_DESCRIPTION parameter and returns
        /// the same wire type, so the call can be chained after CreateWireType.
        /// </summary>
        public WireType SetDescription(WireType wireType, string description)
        {
            (wireType as Element).get_Parameter(BuiltInParameter.RBS_WIRE_DESCRIPTION).Set(description);

            return wireType;
        }
    }
}

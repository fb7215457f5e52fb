/*
 * Creates, purges and describes electrical wire types, and deletes wires, in a Revit document
 * through its ElectricalSetting. Every method except SetDescription works from
 * document.Settings.ElectricalSetting, and all of them change the document, so they run inside an
 * open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;
using Resources;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Services
{
    public class WireTypeService
    {
        public WireType CreateWireType(Document document, string name)
        {
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            int count = 2;
            var baseName = name;
            // A taken name gets the separator and a counter that starts at 2: "X" is tried first,
            // then "X" plus separator plus "2", then "3", until a name is free.
            while (WireElectricalExtensions.GetWireTypes(electricalSetting).Where(d => d.Name.Equals(name)).Any())
                name = baseName + StringTable.Text30() + count++;

            // The new type takes the first material, that material's first temperature rating, the
            // rating's first insulation and largest size, and the first sorted conduit type; First
            // throws if any of these lists is empty.
            var wireMaterialType = WireElectricalExtensions.GetWireMaterialTypes(electricalSetting).First();
            var wireTempRating = WireElectricalExtensions.GetTemperatureRatings(wireMaterialType).First();
            var insulationType = WireElectricalExtensions.GetInsulationTypes(wireTempRating).First();
            var wireSize = WireElectricalExtensions.GetLargestWireSize(wireTempRating);
            var doubleTerminal = 1.0;
            var applyDerateFacorOnAutoselect = true;
            var neutralMode = default(NeutralMode);
            var conduit = WireElectricalExtensions.GetSortedWireConduitTypes(electricalSetting).First();
            return electricalSetting.AddWireType(name, wireMaterialType,
                wireTempRating, insulationType, wireSize,
                doubleTerminal, applyDerateFacorOnAutoselect, neutralMode,
                conduit);
        }

        public void PurgeWireTypes(Document document)
        {
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            var wireTypes = WireElectricalExtensions.GetWireTypes(electricalSetting);
            foreach (var item in wireTypes)
            {
                // Only types that are not in use are removed.
                if (!item.IsInUse)
                    electricalSetting.RemoveWireType(item);
            }
        }

        public void PurgeWires(Document document)
        {
            var ids = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_Wire)
                .ToElementIds();
            // Delete is skipped when the document has no wires.
            if (ids.Any()) document.Delete(ids);
        }

        public WireType SetDescription(WireType wireType, string description)
        {
            // Sets the built-in description parameter and returns the same wire type, so calls can
            // be chained.
            var parameter = wireType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
            parameter.Set(description);
            return wireType;
        }
    }
}

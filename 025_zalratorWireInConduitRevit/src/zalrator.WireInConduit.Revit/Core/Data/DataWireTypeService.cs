/*
 * Adds a wire material for data cabling to the document, using the sizes listed in
 * DataWireSizes.json. CreateWires stops if a material with either of its two names already exists,
 * picks the name from the Revit UI language and adds the material. It registers each size under
 * the material's first temperature rating, then creates one wire type per size with its
 * description. CreateDados adds only the material and sizes, under a fixed name, and reports the
 * outcome through Log.Show. Both wrap their steps in a transaction group, so the whole import is
 * one undo entry.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using zalrator.Revit.UI;
using zalrator.Revit.UI.Tasks;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    class DataWireTypeService : AppApplicationCommand
    {
        public DataWireTypeService(Autodesk.Revit.UI.UIApplication uiApplication) : base(uiApplication)
        {
        }
        [System.Serializable]
        class DataWireSizes
        {
            public List<DataWireSize> Wires { get; set; }

            public static DataWireSizes New(string json)
            {
                return JsonConvert.DeserializeObject<DataWireSizes>(json);
            }
            public string Get()
            {
                return JsonConvert.SerializeObject(this);
            }

            public override string ToString()
            {
                // With no list it falls back to the type name. Otherwise each size is followed by
                // a space, so sizes "1" and "2" give "1 2 ".
                if (Wires is null)
                    return base.ToString();

                string json = "";
                foreach (var wire in Wires)
                {
                    json += wire.Size + " ";
                }
                return json;
            }
        }
        [System.Serializable]
        class DataWireSize
        {
            public string Size { get; set; }
            public long Ampacity { get; set; }
            public double Diameter { get; set; }
            public string Description { get; set; }
        }
        public void CreateWires()
        {
            string EN = "Dados";
            string PT = "Data";

            var document = GetDocument();
            var electricalSetting = document.Settings.ElectricalSetting;
            // A material with either name stops the import, so it runs at most once per document.
            if (UtilElectricalWireMaterial.GetWireMaterialType(electricalSetting, EN) != null) return;
            if (UtilElectricalWireMaterial.GetWireMaterialType(electricalSetting, PT) != null) return;

            DataWireSizes wireSizes = Api.FileService.GetFileDeserialize<DataWireSizes>("DataWireSizes.json");

            string descriptionParameter = PT;
            // The default is PT's value, and a Brazilian Portuguese UI switches to EN's value. The
            // chosen string names the material, the group and the wire type prefix.
            if(GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                descriptionParameter = EN;
            }

            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start($"Add {descriptionParameter}");

                using (WireMaterialModify wireMaterialModify = new WireMaterialModify(document))
                {
                    WireMaterialType wireMaterialType = wireMaterialModify.AddMaterial(descriptionParameter, descriptionParameter, descriptionParameter);
                    // FirstOrDefault yields null when the new material has no temperature rating.
                    TemperatureRatingType temperatureRatingType = UtilElectricalWireMaterial.GetTemperatureRatings(wireMaterialType).FirstOrDefault();

                    // This is a deferred query, so it is sorted again each time it is enumerated:
                    // here and in the Reverse loop below.
                    var dataWireTypes = wireSizes.Wires.OrderByDescending(w => w.Ampacity);

                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start("Add Wires");

                        foreach (var wireSize in dataWireTypes)
                        {
                            // A size that Revit rejects is skipped, so the remaining sizes are
                            // still added.
                            try
                            {
                                temperatureRatingType.AddWireSize(wireSize.Size, wireSize.Ampacity, wireSize.Diameter);
                            }
                            catch { }
                        }
                        // PurgeNull runs inside the same transaction, after all sizes are added.
                        UtilElectricalWireMaterial.PurgeNull(wireMaterialType);

                        transaction.Commit();
                    }

                    // Reverse walks the sizes from lowest to highest ampacity, so a size with
                    // ampacity 10 gets its wire type before one with 20.
                    foreach (var wireSize in dataWireTypes.Reverse())
                    {
                        // Names take the form "[Data] size", with the chosen material name in
                        // brackets.
                        var wireName = $"[{descriptionParameter}] {wireSize.Size}";
                        var wireType = wireMaterialModify.AddWireType(wireName, wireMaterialType, wireSize.Size);
                        string description = wireSize.Description;

                        // Entries without a description get neither a description nor the
                        // ground-parameter change. Each entry that has a description gets its own
                        // small transaction.
                        if (!(description is null))
                        {
                            using (Transaction transaction = new Transaction(document))
                            {
                                transaction.Start("Change Description");
                                UtilElectricalWire.DescriptionParameter(wireType, description);
                                UtilElectricalWire.ShareGroundParameter(wireType, 0);
                                transaction.Commit();
                            }
                        }
                    }
                }

                transactionGroup.Assimilate();
            }
        }

        public void CreateDados()
        {
            string EN = "Dados";
            var document = GetDocument();

            // Unlike CreateWires, only the EN name is checked, and a message is shown when that
            // material already exists.
            if (UtilElectricalWireMaterial.GetWireMaterialType(document.Settings.ElectricalSetting, EN) != null)
            {
                Log.Show($"{EN} already exists!");
                return;
            }

            DataWireSizes wireSizes = Api.FileService.GetFileDeserialize<DataWireSizes>("DataWireSizes.json");

            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start("Add Dados");

                using (WireMaterialModify wireMaterialModify = new WireMaterialModify(document))
                {
                    WireMaterialType wireMaterialType = wireMaterialModify.AddMaterial(EN, EN, EN);
                    TemperatureRatingType temperatureRatingType = UtilElectricalWireMaterial.GetTemperatureRatings(wireMaterialType).FirstOrDefault();

                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start("AddWires");

                        // Sizes are registered in descending ampacity as in CreateWires, but no
                        // wire types are created here.
                        foreach (var wireSize in wireSizes.Wires.OrderByDescending(w => w.Ampacity))
                        {
                            try
                            {
                                temperatureRatingType.AddWireSize(wireSize.Size, wireSize.Ampacity, wireSize.Diameter);
                            }
                            catch { }
                        }
                        UtilElectricalWireMaterial.PurgeNull(wireMaterialType);

                        transaction.Commit();
                    }
                }

                transactionGroup.Assimilate();
            }

            // Reached only after the group is assimilated; an exception during the import skips
            // it.
            Log.Show($"{EN} created!");
        }
    }
}

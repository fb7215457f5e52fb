/*
 * Adds a data wire material to the document's electrical settings, filled with wire sizes read
 * from a JSON resource, and creates one wire type per size. The material name follows the Revit UI
 * language. The whole run is skipped if a material with either name already exists, so a later run
 * finds it and returns. Sizes go into the material's first temperature rating inside one
 * transaction, then wire types are added and described. A transaction group merges all of it into
 * one undo step, and DataWireSizes and DataWireSize give the shape of the JSON size list.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    /// <summary>
    /// DataWireType
    /// </summary>
    internal class DataWireTypeService : AppApplicationCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiApplication"></param>
        public DataWireTypeService(UIApplication uiApplication) : base(uiApplication) { }
        /// <summary>
        /// Create Data Dados
        /// </summary>
        public void CreateWires()
        {
            string name = "Dados";
            string nameEnglish = "Data";
            Document document = GetDocument();
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            // English is the default; only a Brazilian Portuguese UI switches to the other name,
            // which also becomes the bracketed prefix of every wire type name.
            string nameLanguage = nameEnglish;
            if (GetLanguageType() == LanguageType.Brazilian_Portuguese)
                nameLanguage = name;
            string namePrefix = $"[{nameLanguage}]";
            // Both names are checked, so a material made under one UI language is not duplicated
            // when the command runs under the other.
            var wireMaterial = electricalSetting.GetWireMaterialType(name);
            if (wireMaterial != null)
                return;

            wireMaterial = electricalSetting.GetWireMaterialType(nameEnglish);
            if (wireMaterial != null)
                return;

            // The expected JSON is an object with a Wires array of Size, Ampacity, Diameter and
            // Description entries, as modelled by DataWireSizes below.
            var dataWireSizes = Api.FileService.GetFileDeserialize<DataWireSizes>("DataWireSizes.json");

            using (TransactionGroup group = new TransactionGroup(document))
            {
                group.Start($"Add {nameLanguage}");
                using (var materialModify = new WireMaterialModify(document))
                {
                    // The chosen language name is passed for all three name arguments.
                    WireMaterialType wireMaterialType = materialModify.AddMaterial(nameLanguage, nameLanguage, nameLanguage);
                    // Only the first temperature rating receives the sizes.
                    var temperatureRatingType = wireMaterialType.GetTemperatureRatings().FirstOrDefault();

                    // This is a lazy ordered query that yields the highest ampacity first here. It
                    // is enumerated again, not cached, by the Reverse loop below.
                    var wires = dataWireSizes.Wires.OrderByDescending(w => w.Ampacity);
                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start("Add Wires");
                        foreach (var wire in wires)
                        {
                            try
                            {
                                // A size that cannot be added is skipped silently, so one bad
                                // entry does not stop the others, but a wire type is still
                                // attempted for it below.
                                temperatureRatingType.AddWireSize(wire.Size, wire.Ampacity, wire.Diameter);
                            }
                            catch { }
                        }
                        wireMaterialType.PurgeNull();
                        transaction.Commit();
                    }

                    // Reverse yields the sizes lowest ampacity first. For example, ampacities 10,
                    // 5 and 1 are added as sizes in that order above, and typed here as 1, 5, 10.
                    foreach (var wire in wires.Reverse())
                    {
                        // For example, an English UI and size "S1" give the type name "[Data] S1".
                        var wireName = namePrefix + " " + wire.Size;
                        var wireType = materialModify.AddWireType(wireName, wireMaterialType, wire.Size);

                        var description = wire.Description;
                        // Entries without a description get no description and no ground parameter
                        // change.
                        if (description is not null)
                        {
                            using (Transaction transaction = new Transaction(document))
                            {
                                transaction.Start("Change Description");
                                wireType.DescriptionParameter(description);
                                wireType.ShareGroundParameter(0);
                                transaction.Commit();
                            }
                        }
                    }
                }
                // Merges the material, size and wire type transactions into one undo entry. An
                // exception thrown before this point propagates to the caller;
                // DataSettingController logs it.
                group.Assimilate();
            }
        }

        /// <summary>
        /// A variant that checks only the one name and reports through Log.Show both when the
        /// material exists and after creating it. It adds sizes to the material but creates no wire
        /// types.
        /// </summary>
        void CreateDados()
        {
            string name = "Dados";

            var document = GetDocument();
            var wireMaterial = document.Settings.ElectricalSetting.GetWireMaterialType(name);
            if (wireMaterial != null)
            {
                Log.Show($"{name} already exists!", "https://community.example", false);
                return;
            }

            var dataWireSizes = Api.FileService.GetFileDeserialize<DataWireSizes>("DataWireSizes.json");

            using (TransactionGroup group = new TransactionGroup(document))
            {
                group.Start($"Add {name}");
                using (var materialModify = new WireMaterialModify(document))
                {
                    WireMaterialType wireMaterialType = materialModify.AddMaterial(name, name, name);
                    var temperatureRatingType = wireMaterialType.GetTemperatureRatings().FirstOrDefault();

                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start("AddWires");
                        foreach (var wire in dataWireSizes.Wires.OrderByDescending(w => w.Ampacity))
                        {
                            try
                            {
                                temperatureRatingType.AddWireSize(wire.Size, wire.Ampacity, wire.Diameter);
                            }
                            catch { }
                        }
                        wireMaterialType.PurgeNull();
                        transaction.Commit();
                    }
                }
                group.Assimilate();
            }
            Log.Show($"{name} created!", "https://community.example", false);
        }

        /// <summary>
        /// Root of the JSON resource. New and Get convert to and from JSON text with Json.NET
        /// default settings.
        /// </summary>
        [Serializable]
        class DataWireSizes
        {
            public List<DataWireSize> Wires { get; set; }
            public static DataWireSizes New(string json) => JsonConvert.DeserializeObject<DataWireSizes>(json);
            public string Get() => JsonConvert.SerializeObject(this);
            /// <summary>
            /// Lists the sizes with a trailing space, so sizes "S1" and "S2" give "S1 S2 ". Without
            /// a list it falls back to the type name.
            /// </summary>
            public override string ToString()
            {
                if (Wires == null)
                    return base.ToString();

                string text = "";
                foreach (var wire in Wires)
                    text = text + wire.Size + " ";
                return text;
            }
        }

        /// <summary>
        /// Data Wire Size Class
        /// </summary>
        [Serializable]
        class DataWireSize
        {
            public string Size { get; set; }
            /// <summary>
            /// Passed unchanged to AddWireSize together with Diameter, and also used to order the
            /// sizes.
            /// </summary>
            public long Ampacity { get; set; }
            public double Diameter { get; set; }
            /// <summary>
            /// Optional; null skips the description step for this size's wire type.
            /// </summary>
            public string Description { get; set; }
        }
    }
}

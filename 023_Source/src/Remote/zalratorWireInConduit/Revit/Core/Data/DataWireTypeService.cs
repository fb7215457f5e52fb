/*
 * Adds a data wire material to the document and creates one wire type for each entry of a sizes
 * file read through the license file service. CreateWires names the material in English, or in
 * Brazilian Portuguese when that is the application language. It does nothing if a material with
 * either name already exists. Sizes are added to the material's first temperature rating in one
 * transaction, and then each wire type is created with an optional description. The transaction
 * group around these steps is assimilated into one undo entry. CreateWiresElectricalSettings
 * repeats the material and size steps under the Portuguese name without creating wire types, and
 * reports the outcome in a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using WireTypeEditing;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    /// <summary>
    /// DataWireTypeService
    /// </summary>
    public class DataWireTypeService : AppApplicationCommand
    {
        /// <summary>
        /// DataWireTypeService
        /// </summary>
        /// <param name="uiApplication"></param>
        public DataWireTypeService(UIApplication uiApplication) : base(uiApplication)
        {
        }

        /// <summary>
        /// CreateWires
        /// </summary>
        public void CreateWires()
        {
            var wireNameEN = StringTable.StringAt871();
            var wireNamePT = StringTable.StringAt870();
            var document = GetDocument();
            var electricalSettingDocument = document.Settings.ElectricalSetting;

            var wireName = wireNameEN;

            if (GetLanguageType() == LanguageType.Brazilian_Portuguese)
                wireName = wireNamePT;

            // This is the base of every type name; each wire type appends a separator and its size
            // to it.
            var typeName1 = StringTable.Text102() + wireName + StringTable.Text53();

            // Both language names are checked, so a document set up under either language is not
            // given a second material.
            if (WireElectricalExtensions.FindWireMaterialType(electricalSettingDocument, wireNameEN) != null) return;
            if (WireElectricalExtensions.FindWireMaterialType(electricalSettingDocument, wireNamePT) != null) return;

            // The deserialized DataWireSizes supplies the size, ampacity, diameter and optional
            // description of every entry.
            var dimensionFile = LicenseChecker.GetFileService2().GetFileDeserialize<DataWireSizes>(StringTable.StringAt872());

            using (var group = new TransactionGroup(document))
            {
                group.Start(StringTable.StringAt873() + wireName);
                using (var wrm = new WireTypeBuilder(document))
                {
                    var wireMaterial = wrm.CreateWireMaterial(wireName, wireName, wireName);
                    var wireInsulation = WireElectricalExtensions.GetTemperatureRatings(wireMaterial).FirstOrDefault();
                    // This is a deferred query. It is evaluated here in descending ampacity order,
                    // and evaluated again, reversed, when the wire types are created.
                    var dimensions = dimensionFile.Wires.OrderByDescending(d => d.Ampacity);

                    using (var transaction = new Transaction(document))
                    {
                        transaction.Start(StringTable.StringAt874());

                        foreach (var dimension in dimensions)
                        {
                            try
                            {
                                // A size that fails to add is skipped by the empty catch, so the
                                // remaining sizes are still added.
                                wireInsulation.AddWireSize(dimension.Size, dimension.Ampacity, dimension.Diameter);
                            }
                            catch { }
                        }

                        WireElectricalExtensions.RemoveMatchingRatings(wireMaterial);
                        transaction.Commit();
                    }

                    // Reversing the descending order creates the types from the lowest ampacity
                    // up. For example, ampacities 10, 25 and 16 are created in the order 10, 16,
                    // 25.
                    foreach (var dimension in dimensions.Reverse())
                    {
                        var typeName2 = typeName1 + StringTable.Text30() + dimension.Size;
                        var wireType = wrm.CreateWireType(typeName2, wireMaterial, dimension.Size);
                        var description = dimension.Description;
                        // Entries without a description get neither the description nor the
                        // primary flag, so no extra transaction is opened for them.
                        if (description != null)
                        {
                            using (var transaction = new Transaction(document))
                            {
                                transaction.Start(StringTable.StringAt875());
                                WireTypeExtensions.SetWireTypeDescription(wireType, description);
                                WireTypeExtensions.SetPrimaryFlag(wireType, 0);
                                transaction.Commit();
                            }
                        }
                    }
                }
                // Assimilate merges the transactions committed inside the group into one undo
                // step.
                group.Assimilate();
            }
        }

        /// <summary>
        /// Checks only the Portuguese name. If that material exists, a message is shown and the
        /// method stops. Otherwise sizes are added as in CreateWires, and a second message is shown
        /// after the group is assimilated.
        /// </summary>
        private void CreateWiresElectricalSettings()
        {
            var equipmentName = StringTable.StringAt870();
            var document = GetDocument();
            var electricalSettingDocument = document.Settings.ElectricalSetting;
            if (WireElectricalExtensions.FindWireMaterialType(electricalSettingDocument, equipmentName) != null)
            {
                Log.Show(equipmentName + StringTable.StringAt876(), StringTable.Text48(), false);
                return;
            }

            var dimensionFile = LicenseChecker.GetFileService2().GetFileDeserialize<DataWireSizes>(StringTable.StringAt872());

            using (var group = new TransactionGroup(document))
            {
                group.Start(StringTable.StringAt877());
                using (var wrm = new WireTypeBuilder(document))
                {
                    var wireMaterial = wrm.CreateWireMaterial(equipmentName, equipmentName, equipmentName);
                    var wireInsulation = WireElectricalExtensions.GetTemperatureRatings(wireMaterial).FirstOrDefault();
                    using (var transaction = new Transaction(document))
                    {
                        transaction.Start(StringTable.StringAt878());
                        var dimensions = dimensionFile.Wires.OrderByDescending(d => d.Ampacity);
                        foreach (var dimension in dimensions)
                        {
                            try
                            {
                                wireInsulation.AddWireSize(dimension.Size, dimension.Ampacity, dimension.Diameter);
                            }
                            catch { }
                        }

                        WireElectricalExtensions.RemoveMatchingRatings(wireMaterial);
                        transaction.Commit();
                    }
                }
                group.Assimilate();
            }
            Log.Show(equipmentName + StringTable.StringAt879(), StringTable.Text48(), false);
        }
        /// <summary>
        /// DataWireSizes
        /// </summary>
        [Serializable]
        public class DataWireSizes
        {
            /// <summary>
            /// This is null until it is set by deserialization or by the Wires setter; ToString
            /// checks for that case.
            /// </summary>
            private List<DataWireSize> _Wires;
            /// <summary>
            /// Wires
            /// </summary>
            public List<DataWireSize> Wires { get => _Wires; set => _Wires = value; }
            /// <summary>
            /// ToString
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // With no list, the default type name is returned. Otherwise the result starts
                // with Text9 and each size is followed by the Text30 separator, so the result ends
                // with one separator.
                if (Wires == null) return base.ToString();
                var wiressize = StringTable.Text9();
                foreach (var wire in Wires)
                {
                    wiressize = wiressize + wire.Size + StringTable.Text30();
                }
                return wiressize;
            }
        }

        /// <summary>
        /// DataWireSize
        /// </summary>
        [Serializable]
        public class DataWireSize
        {
            /// <summary>
            /// Holds the size text, which is used both as the wire size added to the rating and as
            /// the suffix of the wire type name.
            /// </summary>
            private string _Size;
            /// <summary>
            /// Size
            /// </summary>
            public string Size { get => _Size; set => _Size = value; }
            /// <summary>
            /// Ampacity
            /// </summary>
            public long Ampacity { get; set; }
            /// <summary>
            /// Diameter
            /// </summary>
            public double Diameter { get; set; }
            /// <summary>
            /// Description
            /// </summary>
            public string Description { get; set; }
        }
    }
}

/*
 * Builds Revit wire materials and wire types inside a document held through the AppDocumentCommand
 * base. Each public builder method reads the document's ElectricalSetting and makes its changes in
 * a Transaction that it starts and commits itself, so it has to be called while no other
 * transaction is open on that document. Construction and Dispose both apply the electrical unit
 * settings to the document. A typical sequence is to build or fetch a material with
 * GetDefaultWireMaterial or CreateWireMaterial, then pass it to CreateWireType, which replaces any
 * wire type that already has the same name.
 */
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;
using Resources;
using zalrator.WireInConduit;
using System;
using System.Linq;

namespace WireTypeEditing
{
    /// <summary>
    /// This class helps to manage the creation of WireTypes. 
    /// </summary>
    class WireTypeBuilder : AppDocumentCommand, IDisposable
    {
        /// <summary>
        /// Makes Dispose act only on its first call.
        /// </summary>
        private bool IsDisposed { get; set; }

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public WireTypeBuilder(Autodesk.Revit.DB.Document document)
            : base(document)
        {
            // Unit settings are applied before any builder method runs, so sizes and ratings are
            // handled in the document's electrical units.
            Initialize();
        }

        public Autodesk.Revit.DB.Electrical.WireMaterialType GetDefaultWireMaterial()
        {
            Autodesk.Revit.DB.Document document = this.GetDocument();
            Autodesk.Revit.DB.Electrical.ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            Autodesk.Revit.DB.Electrical.WireMaterialType wireMaterialType = null;
            // The material is named from StringTable and created with no temperature rating or
            // insulation added here.
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document))
            {
                transaction.Start(StringTable.Text714());
                wireMaterialType = WireElectricalExtensions.CreateWireMaterialType(electricalSetting, StringTable.Text154());
                transaction.Commit();
            }
            return wireMaterialType;
        }

        public Autodesk.Revit.DB.Electrical.WireMaterialType CreateWireMaterial(
          string materialName,
          string temperatureRating,
          string insulationName)
        {
            Autodesk.Revit.DB.Document document = this.GetDocument();
            Autodesk.Revit.DB.Electrical.ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            Autodesk.Revit.DB.Electrical.WireMaterialType wireMaterial = null;
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document))
            {
                transaction.Start(StringTable.Text715());
                wireMaterial = WireElectricalExtensions.CreateWireMaterialType(electricalSetting, materialName);
                // The material's first temperature rating, or null if it has none, is passed to
                // EnsureTemperatureRatingType together with the requested rating name; the
                // insulation on the next lines is handled on whatever rating comes back.
                Autodesk.Revit.DB.Electrical.TemperatureRatingType tempRating = WireElectricalExtensions.EnsureTemperatureRatingType(Enumerable.FirstOrDefault<Autodesk.Revit.DB.Electrical.TemperatureRatingType>(WireElectricalExtensions.GetTemperatureRatings(wireMaterial)), temperatureRating);
                Autodesk.Revit.DB.Electrical.InsulationType insulation = Enumerable.FirstOrDefault<Autodesk.Revit.DB.Electrical.InsulationType>(WireElectricalExtensions.GetInsulationTypes(tempRating));
                insulation = WireElectricalExtensions.EnsureInsulationType(tempRating, insulation, insulationName);
                transaction.Commit();
            }
            return wireMaterial;
        }

        /// <summary>
        /// When size is null the largest size of the material's first temperature rating is used;
        /// otherwise size must equal a WireSize.Size string exactly. For example, with sizes "14",
        /// "12" and "10" a size of "12" selects that entry, while "13" matches nothing and the
        /// method returns the existing type of that name (or null) without opening a transaction.
        /// </summary>
        public Autodesk.Revit.DB.Electrical.WireType CreateWireType(
          string name,
          Autodesk.Revit.DB.Electrical.WireMaterialType material,
          string size = null)
        {
            WireTypeBuilder.SizeFilter sizeFilter = new WireTypeBuilder.SizeFilter();
            sizeFilter.targetSize = size;
            Autodesk.Revit.DB.Document document = this.GetDocument();
            Autodesk.Revit.DB.Electrical.ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
            Autodesk.Revit.DB.Electrical.WireType wireType = WireElectricalExtensions.FindWireType(electricalSetting, name);
            // First throws if the material has no temperature rating or the rating has no
            // insulation type, so the material must already have both.
            Autodesk.Revit.DB.Electrical.TemperatureRatingType ratingType = Enumerable.First<Autodesk.Revit.DB.Electrical.TemperatureRatingType>(WireElectricalExtensions.GetTemperatureRatings(material));
            Autodesk.Revit.DB.Electrical.InsulationType insulationType = Enumerable.First<Autodesk.Revit.DB.Electrical.InsulationType>(WireElectricalExtensions.GetInsulationTypes(ratingType));
            Autodesk.Revit.DB.Electrical.WireSize wireSize = WireElectricalExtensions.GetLargestWireSize(ratingType);
            if (sizeFilter.targetSize != null)
            {
                wireSize = Enumerable.FirstOrDefault<Autodesk.Revit.DB.Electrical.WireSize>(WireElectricalExtensions.GetWireSizes(ratingType), new Func<Autodesk.Revit.DB.Electrical.WireSize, bool>(sizeFilter.MatchesSize));
            }
            // These settings (1.0, a shared neutral, the NeutralMode default and the first conduit
            // type in the sorted list) are the same for every wire type this method creates.
            double num = 1.0;
            bool sharedNeutralSetting = true;
            Autodesk.Revit.DB.Electrical.NeutralMode neutralMode = default(Autodesk.Revit.DB.Electrical.NeutralMode);
            Autodesk.Revit.DB.Electrical.WireConduitType conduitType = Enumerable.First<Autodesk.Revit.DB.Electrical.WireConduitType>(WireElectricalExtensions.GetSortedWireConduitTypes(electricalSetting));
            if (wireSize == null)
                return wireType;
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document))
            {
                transaction.Start(StringTable.Text716());
                // The old type is deleted in the same transaction that adds its replacement, so
                // afterwards the name belongs only to the new type and its previous ElementId no
                // longer refers to anything.
                if (wireType != null)
                    document.Delete(wireType.Id);
                wireType = electricalSetting.AddWireType(name, material, ratingType, insulationType, wireSize, num, sharedNeutralSetting, neutralMode, conduitType);
                transaction.Commit();
            }
            return wireType;
        }

        public void Initialize()
        {
            UnitSettings.ApplyElectricalUnits(this.GetDocument());
        }

        public void Dispose()
        {
            // The second and later calls return at once, so the unit settings are applied again
            // only once.
            if (this.IsDisposed)
                return;
            this.IsDisposed = true;
            UnitSettings.ApplyElectricalUnits(this.GetDocument());
        }

        /// <summary>
        /// Holds the requested size so that its MatchesSize method can serve as the FirstOrDefault
        /// predicate; the comparison is an exact, case-sensitive string match.
        /// </summary>
        private sealed class SizeFilter
        {
            public string targetSize;

            internal bool MatchesSize(Autodesk.Revit.DB.Electrical.WireSize size)
            {
                return size.Size == this.targetSize;
            }
        }
    }
}

/*
 * Creates and replaces wire material types and wire types in a Revit document's electrical
 * settings. Each write runs inside its own named transaction. WireMaterialModify switches the
 * document to electrical units when it is built and switches them back on the first Dispose, so
 * its use belongs in a using block. AddMaterial produces a material whose first temperature rating
 * and insulation type AddWireType then uses. WireTypeController wraps WireTypeService calls in a
 * transaction on the active application's document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Every public write method opens its own Transaction. Callers must therefore not already hold
    /// an open transaction on the same document.
    /// </summary>
    internal class WireMaterialModify : AppDocumentCommand, IDisposable
    {
        public WireMaterialModify(Document document) : base(document)
        {
            this.Initialize();
        }

        public WireMaterialType AddMaterialNull()
        {
            Document document = this.GetDocument();
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            WireMaterialType wireMaterialType = null;
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("AddMaterialNull");
                // Registers a material with the literal name "null", keeping the defaults it is
                // created with.
                wireMaterialType = electricalSetting.AddWireMaterialType("null");
                transaction.Commit();
            }
            return wireMaterialType;
        }

        public WireMaterialType AddMaterial(string material, string temperature, string insulation)
        {
            Document document = this.GetDocument();
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            WireMaterialType wireMaterialType = null;
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("AddMaterial");
                wireMaterialType = electricalSetting.AddWireMaterialType(material);

                // Renames the first temperature rating of the new material. The renamed rating is
                // then the one searched for an insulation type.
                var temp = wireMaterialType.GetTemperatureRatings().FirstOrDefault().Rename(temperature);
                var insu = temp.GetInsulationTypes().FirstOrDefault();
                insu = temp.RenameInsulation(insu, insulation);

                transaction.Commit();
            }
            return wireMaterialType;
        }

        public WireType AddWireType(string name, WireMaterialType wireMaterialType, string maxSize = null)
        {
            Document document = this.GetDocument();
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            // An existing wire type with this name is fetched first so it can be replaced further
            // down.
            var wireType = electricalSetting.GetWireTypes(name);

            var temparatureRatingType = wireMaterialType.GetTemperatureRatings().First();
            var insulationType = temparatureRatingType.GetInsulationTypes().First();

            // The size defaults to the rating's largest size. A given maxSize must equal a Size
            // string exactly, and if none matches, wireSize becomes null.
            var wireSize = temparatureRatingType.GetMaxWireSize();
            if(maxSize != null)
            {
                wireSize = temparatureRatingType.GetWireSizes().FirstOrDefault(s=>s.Size == maxSize);
            }

            double resistance = 1;
            bool allowAutomaticSizing = true;
            NeutralMode neutralMode = default(NeutralMode);
            WireConduitType wireConduitType = electricalSetting.WireConduitTypes().First();

            // With no usable size, it returns before any transaction starts. The existing type, or
            // null if none was found, is left unchanged.
            if (wireSize == null)
                return wireType;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("AddWireType");
                // The old type is deleted inside the same transaction before the add, which frees
                // its name for the new type.
                if (wireType != null)
                    document.Delete(wireType.Id);

                // The new type uses a resistance of 1, automatic sizing, the default neutral mode
                // and the first conduit type in the settings.
                wireType = electricalSetting.AddWireType(name, wireMaterialType, temparatureRatingType, insulationType, wireSize, resistance, allowAutomaticSizing, neutralMode, wireConduitType);
                transaction.Commit();
            }

            return wireType;
        }

        public void Initialize()
        {
            this.GetDocument().UnitsElectricalBegin();
        }

        private bool dispose { get; set; }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls restore the units only once.
            if(dispose)
                return;
            dispose = true;
            this.GetDocument().UnitsElectricalRestore();
        }
    }

    /// <summary>
    /// Each action runs one WireTypeService call inside a single named transaction on the document
    /// returned by GetDocument.
    /// </summary>
    public class WireTypeController : AppApplicationCommand
    {
        private readonly Services.WireTypeService wireTypeService;

        public WireTypeController(UIApplication uiApplication) : base(uiApplication) 
        {
            this.wireTypeService = new Services.WireTypeService();
        }

        public void PurgeWireTypes()
        {
            Document document = GetDocument();
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Purge WireTypes");
                wireTypeService.PurgeWireTypes(document);
                transaction.Commit();
            }
        }

        public void Create()
        {
            Document document = GetDocument();
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Create Wires");
                // Always creates a type under the fixed name "Name".
                wireTypeService.CreateWireType(document, "Name");
                transaction.Commit();
            }
        }
    }
}

/*
 * Reads the document's wire material types into a cached list of ClassWireMaterial snapshots and
 * looks up wire sizes from that cache. The first call to GetWireMaterials or GetWireSizes fills
 * the list, and later calls reuse it. Calling LoadWireMaterials again replaces it.
 */
using System.Collections.Generic;
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using zalrator.WireInConduit;

namespace CircuitParameterHelpers;

internal class WireMaterialLoader
{
    private Autodesk.Revit.UI.UIApplication application;
    private List<ClassWireMaterial> wireMaterials;

    public WireMaterialLoader(Autodesk.Revit.UI.UIApplication application)
    {
        this.application = application;
    }

    public void LoadWireMaterials()
    {
        Document document = this.application.ActiveUIDocument.Document;
        // The read runs inside a transaction group that is assimilated, so any transactions made
        // during it merge into one undo entry.
        TransactionGroup transactionGroup = new TransactionGroup(document);
        transactionGroup.Start(StringTable.Text152());
        this.wireMaterials = this.ReadWireMaterials(document);
        transactionGroup.Assimilate();
    }

    public List<ClassWireMaterial> GetWireMaterials()
    {
        if (this.wireMaterials == null)
        {
            this.LoadWireMaterials();
        }

        return this.wireMaterials;
    }

    public List<ClassWireSize> GetWireSizes(WireType wireType)
    {
        if (this.wireMaterials == null)
        {
            this.LoadWireMaterials();
        }

        // Uses the first cached material whose name matches the wire type's material, then returns
        // that material's sizes for the wire type's temperature rating.
        return this.wireMaterials.Where((ClassWireMaterial material) => material.VerifyName(wireType)).FirstOrDefault().GetWireSize(wireType);
    }

    private List<ClassWireMaterial> ReadWireMaterials(Document document)
    {
        List<ClassWireMaterial> list = new List<ClassWireMaterial>();
        ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
        // The materials are copied between ApplyElectricalUnits and RestoreElectricalUnits, so
        // their values are read under the applied unit settings.
        UnitSettings.ApplyElectricalUnits(document);
        foreach (WireMaterialType wireMaterialType in electricalSetting.WireMaterialTypes)
        {
            ClassWireMaterial item = new ClassWireMaterial(wireMaterialType);
            list.Add(item);
        }

        UnitSettings.RestoreElectricalUnits(document);
        return list;
    }
}

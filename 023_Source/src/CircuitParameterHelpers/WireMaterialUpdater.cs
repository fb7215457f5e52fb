/*
 * Renames the first wire material type whose name differs from StringTable.Text154 to Text155, and
 * that material's first temperature rating to Text156. The work runs in one transaction between
 * ApplyElectricalUnits and RestoreElectricalUnits. All of it sits inside a transaction group that
 * is assimilated into one undo entry.
 */
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using zalrator.WireInConduit.Extensions.Electricals;

namespace CircuitParameterHelpers;

internal class WireMaterialUpdater
{
    private Autodesk.Revit.UI.UIApplication application;

    public WireMaterialUpdater(Autodesk.Revit.UI.UIApplication application)
    {
        this.application = application;
    }

    public void Execute()
    {
        Document document = this.application.ActiveUIDocument.Document;
        TransactionGroup transactionGroup = new TransactionGroup(document);
        transactionGroup.Start(StringTable.Text152());
        ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;
        UnitSettings.ApplyElectricalUnits(document);
        Transaction transaction = new Transaction(document);
        transaction.Start(StringTable.Text153());
        // The loop always stops at the first material whose name is not Text154. If that material
        // has no temperature rating, only the material rename happens.
        foreach (WireMaterialType item in UtilElectricalWireMaterial.GetWireMaterialTypes(electricalSetting))
        {
            if (!item.Name.Equals(StringTable.Text154()))
            {
                TemperatureRatingType temperatureRatingType = UtilElectricalWireMaterial.GetTemperatureRatings(UtilElectricalWireMaterial.Rename(item, StringTable.Text155())).FirstOrDefault();
                if (temperatureRatingType == null)
                {
                    break;
                }
                // The rating is renamed while this ClassWireTypes object exists, and the object is
                // disposed straight after.
                UtilElectricalWireMaterial.ClassWireTypes session = new UtilElectricalWireMaterial.ClassWireTypes(document);
                UtilElectricalWireMaterial.Rename(temperatureRatingType, StringTable.Text156());
                session.Dispose();
                break;
            }
        }

        transaction.Commit();
        UnitSettings.RestoreElectricalUnits(document);
        transactionGroup.Assimilate();
    }
}

using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;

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
        foreach (WireMaterialType item in WireElectricalExtensions.GetWireMaterialTypes(electricalSetting))
        {
            if (!item.Name.Equals(StringTable.Text154()))
            {
                TemperatureRatingType temperatureRatingType = WireElectricalExtensions.GetTemperatureRatings(WireElectricalExtensions.EnsureWireMaterialType(item, StringTable.Text155())).FirstOrDefault();
                if (temperatureRatingType == null)
                {
                    break;
                }
                WireElectricalExtensions.MaterialTypeSession session = new WireElectricalExtensions.MaterialTypeSession(document);
                WireElectricalExtensions.EnsureTemperatureRatingType(temperatureRatingType, StringTable.Text156());
                session.Restore();
                break;
            }
        }

        transaction.Commit();
        UnitSettings.RestoreElectricalUnits(document);
        transactionGroup.Assimilate();
    }
}

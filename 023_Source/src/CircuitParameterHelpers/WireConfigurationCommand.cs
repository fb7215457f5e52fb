/*
 * Opens the wire configuration dialog for the active project document. Execute returns at once for
 * family documents or when LicenseChecker reports no license. Otherwise the wire type shared
 * parameters are created and committed first. Then a WireTypeViewModel is filled with one
 * WireTypeModel per wire type in the document's electrical settings and handed to the view before
 * it is shown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Views;

namespace CircuitParameterHelpers;

internal class WireConfigurationCommand
{
    private Autodesk.Revit.UI.UIApplication application;

    public WireConfigurationCommand(Autodesk.Revit.UI.UIApplication application)
    {
        this.application = application;
    }

    public void Execute()
    {
        if (!this.application.ActiveUIDocument.Document.IsFamilyDocument && !LicenseChecker.IsUnlicensed())
        {
            this.ShowConfiguration();
        }
    }

    private void ShowConfiguration()
    {
        this.CreateSharedParameters();
        WireTypeViewModel wireViewModel = this.CreateWireTypeViewModel();
        WireConfigurationView wireConfigurationView = new WireConfigurationView();
        wireConfigurationView.SetWireViewModel(wireViewModel);
        wireConfigurationView.ShowDialog();
    }

    private WireTypeViewModel CreateWireTypeViewModel()
    {
        WireTypeViewModel wireTypeViewModel = new WireTypeViewModel();
        foreach (WireType wireType in this.application.ActiveUIDocument.Document.Settings.ElectricalSetting.WireTypes)
        {
            WireTypeModel item = new WireTypeModel(wireType);
            wireTypeViewModel.Add(item);
        }

        return wireTypeViewModel;
    }

    private void CreateSharedParameters()
    {
        Document document = this.application.ActiveUIDocument.Document;
        // Every shared parameter is created in this one transaction and committed once. If a
        // Create call throws, the using block disposes the started transaction without Commit,
        // which rolls all of them back.
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringTable.Text157());
            ISharedParameter[] sharedParameters = WireTypeParameters.GetSharedParameters();
            foreach (ISharedParameter sharedParameter in sharedParameters)
            {
                sharedParameter.Create(document);
            }

            transaction.Commit();
        }
    }
}

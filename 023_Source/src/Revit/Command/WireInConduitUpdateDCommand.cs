/*
 * Revit command that shows a property dialog for a minimum and maximum D value. On confirmation it
 * hands that range to WireFamilyGenerator to apply to the document's family symbols. Cancelling
 * the dialog skips the generator but still reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Windows.Controls.Data;
using zalrator.WireInConduit.Revit.UI;
using zalrator.WireInConduit.Revit.Views;
using zalrator.WireInConduit.UI;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so any model change must be
    /// wrapped by the generator itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class WireInConduitUpdateDCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiapp = commandData.Application;
            var doc = uiapp.ActiveUIDocument.Document;

            var familyInfo = new FamilyInfo();
            var propertyInfos = PropertyInfoDataUtils.GetPropertyDatas(familyInfo);
            var propertyView = new PropertyInfoView(Util.GetRevitWindow(), propertyInfos);

            if (propertyView.ShowDialog() == true)
            {
                new WireFamilyGenerator(uiapp).ApplyToFamilySymbols(doc, familyInfo.MinimalD, familyInfo.MaximumD);
            }

            return Result.Succeeded;
        }

        public class FamilyInfo
        {
            /// <summary>
            /// These defaults give the range 0 to 32 when the user confirms without editing.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "Family Minimal D", Description = "The minimal D value in the Family")]
            public int MinimalD { get; set; } = 0;

            [System.ComponentModel.DisplayName("Family Maximum D"), System.ComponentModel.Description("The maximum D value in the Family")]
            public int MaximumD { get; set; } = 32;
        }
    }
}

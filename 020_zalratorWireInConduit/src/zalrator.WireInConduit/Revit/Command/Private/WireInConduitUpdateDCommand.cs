/*
 * Command that shows a property dialog for the D range and, when the user confirms, updates every
 * WireInConduit family using the MinimalD and MaximumD that were entered.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Windows.Controls.Data;
using zalrator.WireInConduit.Revit.Views;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class WireInConduitUpdateDCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;

            var fi = new FamilyInfo();

            var propertyDataList = PropertyInfoDataUtils.GetPropertyDatas(fi);

            var dialog = new PropertyInfoView("WireInConduit Family Updater", propertyDataList);
            var dialogResult = dialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true goes on, so cancelling
            // leaves the document unchanged.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var wric = new WireInConduit(uiapp);
                // The bounds are read back from fi, so the dialog's edits must land on this same
                // instance.
                wric.UpdateAllFamily(doc, fi.MinimalD, fi.MaximumD);
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Its attributes give the dialog a label and description for each bound. The defaults are
        /// 0 and 32.
        /// </summary>
        public class FamilyInfo
        {
            [Display(Name = "Family Minimal D", Description = "The minimal D value in the Family")]
            public int MinimalD { get; set; } = 0;
            [DisplayName("Family Maximum D"), Description("The maximum D value in the Family")]
            public int MaximumD { get; set; } = 32;

        }
    }
}

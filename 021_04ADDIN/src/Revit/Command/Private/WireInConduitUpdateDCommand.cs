/*
 * Revit command that asks for a minimal and a maximum D in a property dialog and, when the dialog
 * is confirmed, passes them to WireInConduit.UpdateAllFamily for the active document.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using zalrator.Windows.Controls.Data;
using zalrator.Windows.Data;
using zalrator.WireInConduit.Revit.Views;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    /// <summary>
    /// In manual mode Revit opens no transaction, so any model changes must happen inside
    /// transactions opened by the called code.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class WireInConduitUpdateDCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            // Holds the UIApplication, which is what WireInConduit receives.
            var uiDoc = commandData.Application;
            var doc = uiDoc.ActiveUIDocument.Document;

            var info = new FamilyInfo();
            IList<IPropertyData> properties = PropertyInfoDataUtils.GetPropertyDatas(info);
            var view = new PropertyInfoView("WireInConduit Family Updater", properties);
            // Closing or cancelling the dialog skips the update, yet the command still reports
            // success.
            if (view.ShowDialog() == true)
            {
                new WireInConduit(uiDoc).UpdateAllFamily(doc, info.MinimalD, info.MaximumD);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Dialog model; the Display, DisplayName and Description attributes carry the label and
        /// description text, and the defaults 0 and 32 prefill the range.
        /// </summary>
        public class FamilyInfo
        {
            [Display(Name = "Family Minimal D", Description = "The minimal D value in the Family")]
            public int MinimalD { get; set; } = 0;
            [DisplayName("Family Maximum D")]
            [Description("The maximum D value in the Family")]
            public int MaximumD { get; set; } = 32;
        }
    }
}

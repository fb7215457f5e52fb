/*
 * Shows the EasyConduit window like the ribbon command does and also serves as its own
 * availability class. It is enabled only when there is an active UI document whose document exists
 * and is not a family document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using jalviNo.ViewModels;
using System.ComponentModel;

namespace jalviNo.Revit.Command
{
    [DisplayName("Command - EasyConduit View")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandEasyConduitView : IExternalCommand, IExternalCommandAvailability
    {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The same gate as the ribbon command: Succeeded is returned without opening the
            // window.
            if (Api.CheckIsNotFull)
                return Result.Succeeded;

            EasyConduitViewModel.ViewModel.ExecuteShow();

            return Result.Succeeded;
        }

        /// <summary>
        /// The checks run in order, so each property is read only after the one it hangs off has
        /// proved non-null.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet selectedCategories)
        {
            if (uiapp.ActiveUIDocument == null)
                return false;
            if (uiapp.ActiveUIDocument.Document == null)
                return false;
            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            return true;
        }
    }
}

/*
 * Opens the add-in manager through AddInManagerController, unless the Api check reports an invalid
 * state.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.AppLoader.Controller;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandViewModel : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            // An invalid state still returns Succeeded, so Revit sees no failure even though
            // nothing is shown.
            if (Api.CheckIsNotValid)
                return Result.Succeeded;

            AddInManagerController addInManagerController = new AddInManagerController();
            // message is passed by ref, so any text the controller sets reaches Revit along with
            // its Result.
            return addInManagerController.ExecuteShow(commandData, ref message, elementSet);
        }
    }
}

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.SuperDimension.Revit.Commands
{
    /// <summary>
    /// CommandSuperDimension: opens the Super Dimension window.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandSuperDimension : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (Api.CheckIsNotFull)
                return Result.Succeeded;

            ViewModels.MainViewModel.ViewModel.Show();

            return Result.Succeeded;
        }
    }
}

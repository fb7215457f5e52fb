using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using zalrator.AppLoader.Views;

namespace zalrator.AppLoader.Controller
{
    /// <summary>
    /// AddInManagerController
    /// </summary>
    public class AddInManagerController
    {
        /// <summary>
        /// Show the AddInManager window; the list of apps is saved when it closes
        /// </summary>
        public Result ExecuteShow(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var viewModel = AddInManagerFactory.GetAddInManagerViewModel();
            viewModel.CommandData = commandData;
            viewModel.Elements = elementSet;

            new AddInManagerView(viewModel).ShowDialog();

            new CommandFileService().Save(viewModel.Applications);
            return Result.Succeeded;
        }
    }
}

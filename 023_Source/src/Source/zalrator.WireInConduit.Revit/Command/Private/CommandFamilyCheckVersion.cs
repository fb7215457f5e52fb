/*
 * Revit command that asks the file service for the Revit file path of each diagram family name
 * from DiagramBuilder, and then for the routes family file. Each lookup result stays in a local
 * variable, and the command returns Succeeded once the lookups finish.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.ExtensibleStorage;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Views;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyCheckVersion : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            var files = DiagramBuilder.GetDiagramFamilyNames();
            foreach (var item in files)
            {
                // A family name "X" becomes the file name "00_00_00_X.rfa".
                var name = "00_00_00_" + item + ".rfa";
                var path = LicenseChecker.GetFileService2().GetRevitFilePath(name);
            }
            var routesFamily = LicenseChecker.GetFileService2().GetRevitFilePath("00_00_99_Routes.rfa");
            return Result.Succeeded;
        }
    }
}

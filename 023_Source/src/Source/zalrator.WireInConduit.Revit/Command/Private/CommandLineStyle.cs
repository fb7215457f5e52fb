/*
 * Revit command that applies SubCategoryColorizer to the document inside a transaction, then sets
 * the application background color to a near-black value and at once restores the saved one.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CircuitParameterHelpers;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandLineStyle : IExternalCommand
    {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            var subCategoryColorizer = new SubCategoryColorizer();
            using (var transaction = new Autodesk.Revit.DB.Transaction(doc))
            {
                transaction.Start("Get Lines Style");
                subCategoryColorizer.Apply(doc);
                // The commit happens before the background color is touched, so that change is not
                // part of this transaction.
                transaction.Commit();
            }

            var color = new Autodesk.Revit.DB.Color(34, 41, 51);
            // The original background is read first so the next assignment can be undone; after
            // both assignments the setting is back at its starting value.
            var backgroundColor = uiapp.Application.BackgroundColor;
            uiapp.Application.BackgroundColor = new Autodesk.Revit.DB.Color(0x01, 0x01, 0x01);
            uiapp.Application.BackgroundColor = backgroundColor;
            return Result.Succeeded;
        }
    }
}

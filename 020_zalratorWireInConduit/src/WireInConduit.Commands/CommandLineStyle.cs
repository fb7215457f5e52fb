/*
 * Creates the WireInConduit line colors by calling WireInLineColor.CreateLineColorWireInConduit
 * inside a single manual transaction, so the changes land as one undoable step, and then reports
 * success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandLineStyle : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            var selection = uidoc.Selection;

            WireInLineColor wireInLineColor = new WireInLineColor();



            // Manual transaction mode means Revit opens no transaction itself. The using block
            // disposes this one, so if CreateLineColorWireInConduit throws before Commit,
            // disposing the started transaction rolls its changes back.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("WireInConduit Colors");
                wireInLineColor.CreateLineColorWireInConduit(document);
                transaction.Commit();
            }

            var currentBg = new Color(34, 41, 51);
            currentBg = uiapp.Application.BackgroundColor;
            uiapp.Application.BackgroundColor = new Color(1, 1, 1);

            uiapp.Application.BackgroundColor = currentBg;


            return Result.Succeeded;
        }
    }
}

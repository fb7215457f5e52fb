/*
 * Four Revit commands built on RoutesService: the red and green commands pass the current
 * selection's element ids to AddRed or AddGreen, the clear command calls Clear, and the plain
 * command only displays. Each command calls ShowRedAndGreen last, after any transaction it opened
 * has been committed, so the display follows the updated document state.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class RoutesRedCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            // AddRed runs between Start and Commit so its document changes land in this one named
            // transaction; leaving the using block without Commit rolls them back.
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Route Red");
                new RoutesService().AddRed(doc, selection.GetElementIds());
                transaction.Commit();
            }

            // Called after the using block, outside the transaction, so it works on the committed
            // state.
            new RoutesService().ShowRedAndGreen(doc);

            return Result.Succeeded;
        }
    }
    [Transaction(TransactionMode.Manual)]
    public class RoutesGreenCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Route Green");
                // Ids are read from the selection at run time; with nothing selected, AddGreen
                // receives an empty collection.
                new RoutesService().AddGreen(doc, selection.GetElementIds());
                transaction.Commit();
            }

            new RoutesService().ShowRedAndGreen(doc);
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class RoutesClearCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Route Green");
                // Clear takes no ids, so the current selection plays no part here.
                new RoutesService().Clear(doc);
                transaction.Commit();
            }

            new RoutesService().ShowRedAndGreen(doc);
            return Result.Succeeded;
        }
    }


    [Transaction(TransactionMode.Manual)]
    public class RoutesCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            // No transaction is opened here; this command only refreshes the display.
            new RoutesService().ShowRedAndGreen(doc);
            return Result.Succeeded;
        }
    }
}

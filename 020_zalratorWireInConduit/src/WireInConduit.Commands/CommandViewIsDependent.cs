/*
 * Prints the active view's id and name to the console, then the name of its primary view.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandViewIsDependent : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            var selection = uidoc.Selection;

            Console.WriteLine($"{activeView.Id} {activeView.Name}");

            // For a view that is not dependent this returns InvalidElementId. GetElement then
            // gives null, and the null-conditional prints an empty line.
            var viewId = activeView.GetPrimaryViewId();

            Console.WriteLine((document.GetElement(viewId) as View)?.Name);

            return Result.Succeeded;
        }
    }
}

/*
 * Revit command that writes the active view's id and name to the console, followed by the name of
 * the view it depends on.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandViewIsDependent : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            Console.WriteLine($"{activeView.Id}{StringTable.Text30()}{activeView.Name}");

            // For a view that is not dependent, GetPrimaryViewId returns InvalidElementId,
            // GetElement gives null, and the null-conditional makes the next line print an empty
            // line.
            var primaryViewId = activeView.GetPrimaryViewId();
            Console.WriteLine((doc.GetElement(primaryViewId) as View)?.Name);
            // Return a success result
            return Result.Succeeded;
        }
    }
}

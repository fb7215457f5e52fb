/*
 * Shows the elements currently selected in the active document in a selection dialog, then writes
 * each item the dialog returns to the console.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Views;
using zalrator.WireInConduit.Models;
using System;
using System.Linq;
using Autodesk.Revit.UI.Selection;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSelectElementsView : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            Selection selection = uidoc.Selection;

            // Each selected id is resolved to its element and wrapped in an ElementModel. With
            // nothing selected the list is empty and the dialog still opens.
            var elements = selection.GetElementIds()
                .Select(id => document.GetElement(id))
                .Select(e => new ElementModel { Element = e })
                .ToList();

            var result = SelectElementView.ShowDialog(elements, "Select Elements");

            // Each returned item is written on its own line, in the order the dialog returns them.
            foreach (var item in result)
            {
                Console.WriteLine(item);
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Revit command that wraps each currently selected element in an ElementModel, shows them in a
 * selection dialog, and writes each item the dialog returns to the console.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSelectElementsView : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            // The Select projections are lazy: GetElement runs only when the dialog enumerates the
            // sequence, and again on each further enumeration.
            var elements = uidoc.Selection.GetElementIds()
                .Select(id => doc.GetElement(id))
                .Select(element => new ElementModel() { Element = element });

            foreach (var item in SelectElementView.ShowDialog(elements, "Selected elements"))
            {
                // Console.WriteLine uses each item's ToString, so what is printed depends on what
                // the returned type overrides.
                Console.WriteLine(item);
            }
            return Result.Succeeded;
        }
    }
}

/*
 * Revit command that loads the diagram families into the active document through DiagramBuilder
 * and then shows a selection dialog listing the integers 1 to 9 under a fixed title.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.ExtensibleStorage;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyLoadMultipleTimes : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            DiagramBuilder.LoadDiagramFamilies(doc);
            // Range(1, 9) means start 1 and count 9, so it yields nine values, 1 through 9.
            var list = Enumerable.Range(1, 9);
            SelectElementView.ShowDialog(list, "Family RefA Load Multiple Times");
            return Result.Succeeded;
        }
    }
}

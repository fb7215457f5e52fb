/*
 * Loads the diagram families into the active document through DiagramDesign.LoadAllFamilys, then
 * shows a "Select Panel" dialog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Core.Diagram;
using zalrator.WireInConduit.Revit.Services;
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
            var document = commandData.Application.ActiveUIDocument.Document;

            DiagramDesign.LoadAllFamilys(document);

            // Enumerable.Range(1, 9) gives the nine choices 1 through 9. The dialog opens only
            // after the families have loaded.
            SelectElementView.ShowDialog(Enumerable.Range(1, 9), "Select Panel");
            return Result.Succeeded;
        }
    }
}

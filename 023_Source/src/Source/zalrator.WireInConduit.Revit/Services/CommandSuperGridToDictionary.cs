#if REVIT2023 || REVIT2024 || REVIT2025
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.UI;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSuperGridToDictionary : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            var superWires = WireCache.GetOrCreate(doc);
            var superWiresDictionary = GetGridCircuit(superWires);

            Console.WriteLine(superWiresDictionary.Count);
            Console.WriteLine(string.Join(StringTable.Text30(), superWiresDictionary.Keys.OrderBy(e => $"{e}")));
            Clipboard.SetText(superWiresDictionary.ToJson());

            // Return a success result
            return Result.Succeeded;
        }

        private Dictionary<ElementId, HashSet<ElementId>> GetGridCircuit(SuperWires superWires)
        {
            var superWiresDictionary = new Dictionary<ElementId, HashSet<ElementId>>();
            var superWireCircuitGrouped = superWires.SuperWireCollection
                .GroupBy(e => e.Circuit.Id)
                .ToDictionary(e => e.Key, e => e.ToList());

            foreach (var circuitWires in superWireCircuitGrouped)
            {
                var circuitId = circuitWires.Key;
                superWiresDictionary[circuitId] = new HashSet<ElementId>(
                    circuitWires.Value
                    .SelectMany(e => e.ElementIds)
                    .Distinct()
                    .ToList());
            }
            return superWiresDictionary;
        }
    }
}
#endif

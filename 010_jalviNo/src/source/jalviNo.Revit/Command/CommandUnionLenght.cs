/*
 * Prints to the console, for every conduit type returned by ConduitFittingService.Select, the
 * connector origins of its union fitting and then those of its elbow fitting. A type whose union
 * or elbow is InvalidElementId is skipped for that part. Union coordinates are taken inside a
 * separate transaction per type, while elbow coordinates all share one transaction. Each
 * transaction is committed, so any change the coordinate calls make is kept.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using jalviNo.Services;
using System;
using System.Linq;

namespace jalviNo.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandUnionLenght : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var document = uidoc.Document;
            var view = uidoc.ActiveView;
            var selection = uidoc.Selection;

            var conduitService = new ConduitFittingService();
            var conduitTypes = conduitService.Select(document);

            foreach (var conduitType in conduitTypes)
            {
                // A type without a union fitting gets no transaction and no output in this first
                // pass.
                if (conduitService.GetUnion(conduitType) == ElementId.InvalidElementId) continue;

                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("TransactionName");

                    var coordinateSystems = conduitService.GetUnionConnectorCoordinate(document, conduitType, 0, null);

                    // The output is a header line with the type name, followed by one tab-indented
                    // origin per coordinate system returned.
                    Console.WriteLine("Union " + conduitType.Name);
                    foreach (var coordinate in coordinateSystems)
                    {
                        Console.WriteLine($"\t{coordinate.Origin}");
                    }

                    transaction.Commit();
                }
            }

            // A single transaction covers every elbow lookup; if any of them throws, the
            // transaction is disposed uncommitted and all of its changes are rolled back.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");
                foreach (var conduitType in conduitTypes)
                {
                    // Types without an elbow are skipped here independently of whether they had a
                    // union.
                    if (conduitService.GetElbow(conduitType) == ElementId.InvalidElementId) continue;

                    var coordinateSystems = conduitService.GetElbowConnectorCoordinate(document, conduitType, 0, null, null);

                    Console.WriteLine("Elbow " + conduitType.Name);
                    foreach (var coordinate in coordinateSystems)
                    {
                        Console.WriteLine($"\t{coordinate.Origin}");
                    }
                }
                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}

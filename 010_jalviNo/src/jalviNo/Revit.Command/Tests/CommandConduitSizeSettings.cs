/*
 * Test command that removes sizes from each conduit standard in the document's conduit size
 * settings inside one transaction. Standards with exactly one size are skipped. For each other
 * standard the selected sizes are removed one at a time. A failed removal is written to the
 * console and does not stop the loop.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace jalviNo.Revit.Command.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandConduitSizeSettings : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;

            ConduitSizeSettings conduitSizeSettings = ConduitSizeSettings.GetConduitSizeSettings(document);

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(nameof(ConduitSizeSettings));

                foreach (var conduitSizes in conduitSizeSettings)
                {
                    var name = conduitSizes.Key;
                    var sizes = conduitSizes.Value;
                    if (sizes.Count == 1)
                    {
                        continue;
                    }

                    int count = sizes.Count - 1;

                    // Skipping Count-1 items from the reversed sizes leaves only the first size in
                    // the original order. With sizes a, b, c and d, the reversed d, c, b, a minus
                    // three items leaves a. An empty standard gives Skip(-1), which skips nothing,
                    // so the list is empty.
                    var list = sizes.Reverse().Skip(count).ToList();
                    foreach (var size in list)
                    {
                        try
                        {
                            // The sizes to remove were copied into a list first, so removing one
                            // does not disturb the sequence being looped over.
                            conduitSizeSettings.RemoveSize(name, size.NominalDiameter);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Test command that renames every conduit type in one transaction to the first space-separated
 * word of its current name followed by the current tick count.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Revit.Command.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandRenameConduitType : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;

            // The types are materialized before the transaction, so the set being renamed is fixed
            // before any name changes.
            List<ConduitType> conduitTypes = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(ConduitType))
                .OfType<ConduitType>()
                .ToList();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("RenameConduitType");

                foreach (var item in conduitTypes)
                {
                    var conduitType = (ConduitType)item;
                    // A type named "A B" becomes "A" followed by a space and the ticks; a name
                    // with no space keeps the whole name as its first word.
                    conduitType.Name = $"{item.Name.Split(' ').First()} {System.DateTime.Now.Ticks}";
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}

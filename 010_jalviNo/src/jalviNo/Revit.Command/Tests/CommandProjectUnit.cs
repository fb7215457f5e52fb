/*
 * Test command that finds non-type elements passing a category filter for the invalid built-in
 * category whose names contain "Project Units". It prints each one's id, name and category name to
 * the console, followed by the count.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using System;

namespace jalviNo.Revit.Command.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandProjectUnit : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var elements = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                .WhereElementIsNotElementType()
                .WherePasses(new ElementCategoryFilter(BuiltInCategory.INVALID))
                .Where(e => e.Name.Contains("Project Units"))
                .ToList();

            foreach (var item in elements)
            {
                // Category is read with ?. so that an element without a category prints an empty
                // category column instead of throwing.
                Console.WriteLine($"[{item.Id}]\t{item.Name}\t{item.Category?.Name}");
            }

            Console.WriteLine(elements.Count);

            return Result.Succeeded;
        }
    }
}

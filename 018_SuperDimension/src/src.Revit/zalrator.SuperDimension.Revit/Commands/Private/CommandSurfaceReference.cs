/*
 * Creates one dimension in the active view from references chosen by the selection. If the
 * selection holds any dimensions, all their references are combined into a single new dimension
 * and the other elements are ignored. Otherwise, ReferenceService.GetSurface is asked for surface
 * indices 0 to 2 of each selected element, and every non-null result feeds a single dimension.
 * Both paths print to the console, commit even after a caught error, and return Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Extensions;
using zalrator.SuperDimension.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSurfaceReference : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidocument = commandData.Application.ActiveUIDocument;
            Document document = uidocument.Document;
            View view = uidocument.ActiveView;

            IEnumerable<Element> elements = uidocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id));


            DimensionService dimensionService = new DimensionService();
            ReferenceService referenceService = new ReferenceService();

            var dimensions = elements.OfType<Dimension>();
            if (dimensions.Any())
            {
                // This query is lazy, so the Count and ToArray calls below each enumerate it
                // again.
                var references = dimensions.SelectMany(e => e.References.OfType<Reference>());
                using (var transaction = new Transaction(document))
                {
                    transaction.Start(nameof(CommandSurfaceReference));
                    try
                    {
                        Console.WriteLine($"References: {references.Count()}");
                        dimensionService.CreateNewDimensionReferences(document,
                            view,
                            references.ToArray());
                    }
                    catch (Exception ex)
                    {
                        // The error is only printed. The transaction is still committed, so any
                        // changes made before the exception are kept.
                        Console.WriteLine("Error: " + ex.Message);
                    }
                    transaction.Commit();
                }
                return Result.Succeeded;
            }



            // This query is lazy. The foreach, Count and ToArray calls below each rerun it,
            // calling GetSurface again every time.
            var newReferences = elements.SelectMany(e =>
            {
                var list = new List<Reference>();
                // Indices 0, 1 and 2 are tried. Null results are dropped, so each element
                // contributes between zero and three references.
                for (int i = 0; i < 3; i++)
                {
                    Reference reference = referenceService.GetSurface(e, i);
                    if (reference is not null)
                    {
                        document.GetElement(reference);
                        list.Add(reference);
                    }
                }

                return list;
            });

            foreach (var item in newReferences)
            {
                // Prints each reference in its stable string form for inspection.
                Console.WriteLine(item.ConvertToStableRepresentation(document));
            }

            using (var transaction = new Transaction(document))
            {
                transaction.Start(nameof(CommandSurfaceReference));
                try
                {
                    Console.WriteLine($"References: {newReferences.Count()}");
                    dimensionService.CreateNewDimensionReferences(document,
                        view,
                        newReferences.ToArray());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
                transaction.Commit();
            }
            return Result.Succeeded;
        }
    }
}

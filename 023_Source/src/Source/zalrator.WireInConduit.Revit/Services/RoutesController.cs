/*
 * Wraps route edits from RoutesService in Revit transactions. Each Set method takes the document
 * from the first element, opens one named transaction marked through
 * TransactionHelpers.AppendMarker, and applies the edit to every element. It then commits once, so
 * the whole batch lands as a single change. The Show methods pass straight through to
 * RoutesService without a transaction.
 */
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using Resources;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class RoutesController
    {
        /// <summary>
        /// Public so callers can reach RoutesService members that this controller does not forward.
        /// </summary>
        public RoutesService routesService = new RoutesService();

        public void SetGreen(params Element[] elements)
        {
            if (elements == null) return;
            // One transaction is opened on the first element's document, so every element passed
            // in is expected to belong to that document.
            var document = elements.FirstOrDefault().Document;
            using (var scope = new Transaction(document))
            {
                scope.Start(StringTable.Text333());
                TransactionHelpers.AppendMarker(scope);

                foreach (var element in elements)
                {
                    // Passing null ids makes AddGreen use the current UI selection, so every
                    // element receives the same selected ids. Because an element is passed,
                    // AddGreen's fallback to the document's first system is not used.
                    routesService.AddGreen(document, null, element);
                }

                scope.Commit();
            }
        }

        public void SetRed(params Element[] elements)
        {
            if (elements == null) return;
            var document = elements.FirstOrDefault().Document;
            using (var scope = new Transaction(document))
            {
                scope.Start(StringTable.Text334());
                TransactionHelpers.AppendMarker(scope);

                foreach (var element in elements)
                {
                    // AddRed first takes the selected ids out of the green list, so an id moves
                    // from green to red rather than sitting in both.
                    routesService.AddRed(document, null, element);
                }

                scope.Commit();
            }
        }

        public void SetClear(params Element[] elements)
        {
            if (elements == null) return;
            var document = elements.FirstOrDefault().Document;
            using (var scope = new Transaction(document))
            {
                scope.Start(StringTable.Text335());
                TransactionHelpers.AppendMarker(scope);

                foreach (var element in elements)
                {
                    // Clears the element's stored route data rather than a single list.
                    routesService.Clear(element);
                }

                scope.Commit();
            }
        }

        public void ShowRedAndGreen(params Element[] elements)
        {
            routesService.ShowRedAndGreen(elements);
        }

        public void ShowSetColor(IEnumerable<ElementId> elementIds, Color color, bool select = false)
        {
            routesService.ShowSetColor(elementIds, color, select);
        }

        public void ShowSetColor(IEnumerable<ElementId>[] elementIds, Color[] colors, bool select = false, bool showColor = true)
        {
            routesService.ShowSetColor(elementIds, colors, select, showColor);
        }
    }
}

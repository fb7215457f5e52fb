/*
 * Front end for route markings. SetGreen, SetRed and SetClear each wrap a batch of RoutesService
 * calls in one transaction, opened on the document of the first element passed, so the whole batch
 * commits together. The Show methods only forward to RoutesService display calls and open no
 * transaction here.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class RoutesController
    {
        /// <summary>
        /// One service instance handles every call made on this controller.
        /// </summary>
        public RoutesService routesService = new RoutesService();

        #region Public

        public void SetGreen(params Element[] elements)
        {
            // Null or empty input returns before any transaction is started.
            if (elements == null || elements.Length == 0) return;
            // Every element is assumed to share this first element's document, since all changes
            // go into its one transaction.
            var document = elements.FirstOrDefault().Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Add Green Route");
                transaction.Rename();

                foreach (var element in elements)
                {
                    // The element is passed explicitly, so AddGreen does not fall back to the
                    // first circuit in the document. The ids still come from the current selection
                    // in the active UI document.
                    routesService.AddGreen(document, element: element);
                }
                transaction.Commit();
            }
        }

        public void SetRed(params Element[] elements)
        {
            if (elements == null || elements.Length == 0) return;
            var document = elements.FirstOrDefault().Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Add Red Route");
                transaction.Rename();

                foreach (var element in elements)
                {
                    // As in the green case, the current selection is first removed from each
                    // element's green list and then marked red on it.
                    routesService.AddRed(document, element: element);
                }
                transaction.Commit();
            }
        }

        public void SetClear(params Element[] elements)
        {
            if (elements == null || elements.Length == 0) return;

            using (var transaction = new Transaction(elements.FirstOrDefault().Document))
            {
                transaction.Start("Clear Route");
                transaction.Rename();

                foreach (var element in elements)
                {
                    // Clear resets all stored route data of each element, both red and green.
                    routesService.Clear(element);
                }
                transaction.Commit();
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


        #endregion Public
    }
}

/*
 * Caches one computed wire model per open Revit document and drops it when relevant model changes
 * arrive. GetOrCreate builds the model on first request. It collects the document's electrical
 * systems, gives them a default wire type in a single undo step, builds a grid from them, and
 * calculates wires over it. It also subscribes to the application's DocumentChanged event. A
 * change inside an unmarked transaction can delete any element or touch a listed category. Such a
 * change calls Release, which drops the entry, unsubscribes and notifies documentClosed listeners,
 * so the next request rebuilds. The public Create helpers build fresh, uncached grids and wires.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Resources;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    static class WireCache
    {
        #region Manager

        /// <summary>
        /// Keyed by Document.GetHashCode rather than by the document object; an entry leaves only
        /// through Release.
        /// </summary>
        static Dictionary<int, SuperWires> DicionarioSuperWires = new Dictionary<int, SuperWires>();

        public static SuperWires GetOrCreate(Document document)
        {
            SuperWires superWires = null;
            // A cache hit returns without touching the event subscription.
            if (DicionarioSuperWires.TryGetValue(document.GetHashCode(), out superWires))
                return superWires;

            superWires = CreateSuperWires(document);
            if (superWires != null)
            {
                var hash = document.GetHashCode();
                DicionarioSuperWires.Add(hash, superWires);
                // Each newly cached document adds one more subscription of the same static handler
                // to the shared Application; each Release removes one.
                document.Application.DocumentChanged += Document_DocumentChanged;
                return superWires;
            }

            return null;
        }

        public static void Release(Document document)
        {
            // Dropping the entry forces the next GetOrCreate to recollect elements and
            // recalculate.
            DicionarioSuperWires.Remove(document.GetHashCode());
            document.Application.DocumentChanged -= Document_DocumentChanged;
            // Listeners hear this both when a caller releases a document and when DocumentChanged
            // invalidates the cache.
            documentClosed?.Invoke(document);
        }

        public static bool Contains(Document document)
        {
            // Not a pure lookup: on a miss it builds, caches and subscribes, so the first call can
            // be slow and modifies the document.
            return GetOrCreate(document) != null;
        }

        /// <summary>
        /// Multicast delegate, null until AddDocumentClosed runs, hence the null-conditional invoke
        /// in Release.
        /// </summary>
        static Action<Document> documentClosed;

        public static void AddDocumentClosed(Action<Document> handler)
        {
            documentClosed += handler;
        }

        public static void RemoveDocumentClosed(Action<Document> handler)
        {
            documentClosed -= handler;
        }

        private static void Document_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            var document = e.GetDocument();
            // One marked transaction name ends the handler for the whole event, even if other
            // transactions in the same event are unmarked, so the tool's own edits do not
            // invalidate its cache.
            var names = e.GetTransactionNames();
            foreach (var name in names)
            {
                if (TransactionHelpers.ContainsMarker(name)) return;
            }
            var added = e.GetAddedElementIds();
            var deleted = e.GetDeletedElementIds();
            var modified = e.GetModifiedElementIds();
            var changed = new List<ElementId>();
            changed.AddRange(added);
            changed.AddRange(deleted);
            changed.AddRange(modified);

            if (changed.Any())
            {
                // Any deletion counts, because deleted ids cannot be resolved to check their
                // category. Example: deleting a single text note releases the cache, while
                // modifying only a wall does not, since walls are not in IsWireElement's list.
                var hasSystem = deleted.Any() || changed
                    .Select(id => document.GetElement(id))
                    .Where(bim => IsWireElement(bim))
                    .Any();

                // Only documents that are currently cached are released; changes in other
                // documents fall through.
                if (hasSystem && DicionarioSuperWires.ContainsKey(document.GetHashCode()))
                {
                    Release(document); // Trow Event DocumentClosed
                }
            }

            return;
        }

        /// <summary>
        /// Null elements and elements without a category return false; any category not listed
        /// below also falls through to false.
        /// </summary>
        private static bool IsWireElement(Element element)
        {
            if (element == null)
                return false;

            var category = element.Category;
            if (category == null)
                return false;

            switch (category.Id.GetBuiltInCategory())
            {
                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_ConduitFitting:
                case BuiltInCategory.OST_CableTrayFitting:
                case BuiltInCategory.OST_SwitchSystem:
                case BuiltInCategory.OST_Sprinklers:
                case BuiltInCategory.OST_LightingDevices:
                case BuiltInCategory.OST_FireAlarmDevices:
                case BuiltInCategory.OST_DataDevices:
                case BuiltInCategory.OST_CommunicationDevices:
                case BuiltInCategory.OST_SecurityDevices:
                case BuiltInCategory.OST_NurseCallDevices:
                case BuiltInCategory.OST_TelephoneDevices:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_Wire:
                case BuiltInCategory.OST_ElectricalCircuit:
                case BuiltInCategory.OST_DuctTerminal:
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_DuctCurves:
                case BuiltInCategory.OST_SpecialityEquipment:
                case BuiltInCategory.OST_MechanicalEquipment:
                case BuiltInCategory.OST_LightingFixtures:
                case BuiltInCategory.OST_ElectricalFixtures:
                case BuiltInCategory.OST_ElectricalEquipment:
                case BuiltInCategory.OST_GenericModel:
                    return true;
            }
            return false;
        }

        #endregion

        #region SuperWires

        /// <summary>
        /// Elements are collected first, which may commit the default-wire-type transaction. The
        /// grid and the wire calculation then both use that same list, while timings are logged
        /// under a progress scope.
        /// </summary>
        private static SuperWires CreateSuperWires(Document document)
        {
            var elements = CollectElements(document);
            SuperWires superWires = null;

            using (UpdaterDisposable progress = new UpdaterDisposable(StringTable.Text83(), 0, false))
            {
                Log.TimeStart();

                var superGrid = new SuperGrid(document);
                superGrid.AddElements(elements);

                Log.TimeShow(StringTable.Text84());
                Log.TimeShow($"{StringTable.Text85()}{superGrid}{StringTable.Text86()}");

                // Wires
                superWires = new SuperWires(superGrid);
                superWires.CalculateWires(elements);
                Log.TimeShow(StringTable.Text87());
            }
            return superWires;
        }

        /// <summary>
        /// The list holds electrical systems grouped by base equipment and flattened, so its order
        /// follows the grouping. Every system gets a default wire type set in one transaction,
        /// assimilated into a single undo entry. This needs a document that can start transactions.
        /// </summary>
        static IList<Element> CollectElements(Document document)
        {
            var elements = new List<Element>();

            var electricalSystemsA = ElectricalSystemExtensions.GetWireElectricalSystems(document);
            var electricalSystemService = new ElectricalSystemService();
            var electricalSystems = electricalSystemService
                .GroupByBaseEquipament(electricalSystemsA)
                .SelectMany(e => e.Value)
                .ToList();
            elements.AddRange(electricalSystems.OfType<Element>());

            // With no systems, no transaction is opened and an empty list is returned.
            if (electricalSystems.Any())
            {
                TransactionGroup transactionGroup = new TransactionGroup(document);
                transactionGroup.Start(StringTable.Text88());

                using (var t = new Transaction(document))
                {
                    t.Start(StringTable.Text88());

                    foreach (var item in electricalSystems)
                    {
                        ElectricalSystemExtensions.SetDefaultWireType(item);
                    }

                    t.Commit();
                }

                transactionGroup.Assimilate();
            }

            return elements;
        }

        /// <summary>
        /// Uses a freshly built grid, not the cache, so each call recollects systems and reapplies
        /// default wire types.
        /// </summary>
        public static IEnumerable<Element> GetPathElements(Document document, IEnumerable<Element> list)
        {
            return CreateGrid(document, null).PathElements(list.ToList());
        }

        public static SuperWires CreateWiresFor(Document document, IEnumerable<Element> list)
        {
            // The grid always covers all collected systems, while wires are calculated only for
            // the given list; the result is not cached.
            var superWires = new SuperWires(CreateGrid(document, null));
            superWires.CalculateWires(list.ToList());
            return superWires;
        }

        public static SuperGrid CreateGrid(Document document, IList<Element> elements = null)
        {
            // A null list triggers full collection, including its document-modifying transaction;
            // a given list is used as is.
            if (elements == null)
                elements = CollectElements(document);

            var superGrid = new SuperGrid(document);
            superGrid.AddElements(elements);
            return superGrid;
        }

        #endregion
    }
}

/*
 * Keeps a list of element ids in the service's current document that pass ElementFilter, and turns
 * the base class's per-change events into Added, Modified and Deleted notifications through
 * DocumentActiveElementIdChanged. Initialize must run before anything is tracked, because it wires
 * the element events, the document-changed event and an idle reset. The incremental handlers patch
 * the list from each change. A whole-document event or a rolled-back transaction group instead
 * rebuilds the list from a fresh FilteredElementCollector query and reports the difference. The
 * UpdateDocumentWhenRollBack flag links the two paths: any reported change sets it and the next
 * idle clears it.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleIdling.Events;
using zalrator.Revit.ExtensibleIdling.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleIdling
{
    public class DocumentActiveElementIdService : DocumentElementService
    {
        /// <summary>
        /// ActiveElementId
        /// </summary>
        protected List<ElementId> ActiveElementId { get; } = new List<ElementId>();

        /// <summary>
        /// Raised by every path that changes or resets the tracked ids, with the sender of the
        /// underlying event.
        /// </summary>
        public event EventHandler<DocumentActiveElementIdChangedEventArgs> DocumentActiveElementIdChanged;

        /// <summary>
        /// The wrapped filter becomes ElementFilter, so it governs both the base class's filtering
        /// of added and modified ids and the collector query in SelectDocumentElementId.
        /// </summary>
        public DocumentActiveElementIdService(Autodesk.Revit.UI.UIApplication uiapp, ElementFilter elementFilter)
            : base(uiapp, ElementFilterUtils.GenereteNotElementType(elementFilter))
        {
        }

        public DocumentActiveElementIdService(Autodesk.Revit.UI.UIControlledApplication application, ElementFilter elementFilter)
            : base(application, ElementFilterUtils.GenereteNotElementType(elementFilter))
        {
        }

        /// <summary>
        /// Initialize Document Element Id Service.
        /// </summary>
        public override void Initialize()
        {
            // base.Initialize runs first so the Revit DocumentChanged subscription in
            // DocumentElementService is in place.
            base.Initialize();
            DocumentElementAdded += OnDocumentElementAdded;
            DocumentElementModified += OnDocumentElementModified;
            DocumentElementDeleted += OnDocumentElementDeleted;
            DocumentChanged += OnDocumentChanged;
            Idling += OnIdlingToClearRollBack;
        }

        /// <summary>
        /// Set to true whenever an added, modified or deleted batch is reported, and reset on the
        /// next Idling event; a rolled-back transaction group triggers a full resync only while it
        /// is still true, before Revit has gone idle since the last reported change.
        /// </summary>
        private bool UpdateDocumentWhenRollBack = false;
        private void OnIdlingToClearRollBack(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (UpdateDocumentWhenRollBack)
            {
                UpdateDocumentWhenRollBack = false;
            }
        }

        /// <summary>
        /// When e.IsEmpty is true, every tracked id is announced as Deleted and the list is
        /// emptied; any other document event re-reads the whole document.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Document document = e.GetDocument();
            if (e.IsEmpty)
            {
                var args = new DocumentActiveElementIdChangedEventArgs(document, ActiveElementId, ActiveElementIdOperation.Deleted);
                DocumentActiveElementIdChanged?.Invoke(sender, args);
                ActiveElementId.Clear();
                return;
            }

            InitializeDocumentElementId(sender, document);
        }

        /// <summary>
        /// Full reset: announces every previously tracked id as Deleted, then every id now matching
        /// the filter as Added, then stores the new set. Unlike UpdateDocumentElementId it reports
        /// no Modified batch, so ids that did not change appear in both events.
        /// </summary>
        private void InitializeDocumentElementId(object sender, Document document)
        {
            var collection = SelectDocumentElementId(document);
            // ids refers to the tracked list itself, not a copy.
            var ids = ActiveElementId;
            if (ids.Any())
            {
                var deleteArgs = new DocumentActiveElementIdChangedEventArgs(document, ids, ActiveElementIdOperation.Deleted);
                DocumentActiveElementIdChanged?.Invoke(sender, deleteArgs);
            }

            var source = collection;
            if (source.Any())
            {
                var addArgs = new DocumentActiveElementIdChangedEventArgs(document, source, ActiveElementIdOperation.Added);
                DocumentActiveElementIdChanged?.Invoke(sender, addArgs);
            }

            // The list is replaced only after both events, so Deleted handlers still see the old
            // set.
            ActiveElementId.Clear();
            ActiveElementId.AddRange(collection);
        }

        /// <summary>
        /// SelectDocumentElementId
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private IList<ElementId> SelectDocumentElementId(Document document)
        {
            // Queries every element of the document through ElementFilter on each call; nothing is
            // cached.
            return new FilteredElementCollector(document)
                .WherePasses(ElementFilter)
                .ToElementIds()
                .ToList();
        }

        /// <summary>
        /// Diffs a fresh query against the tracked list. Example: tracked {1,2,3} and query {2,3,4}
        /// give Added {4}, Modified {2,3} and Deleted {1}, raised in that order and only when
        /// non-empty. Every surviving id is reported as Modified whether or not it changed.
        /// </summary>
        private void UpdateDocumentElementId(object sender, Document document)
        {
            var collection = SelectDocumentElementId(document);

            var addedIds = collection.Except(ActiveElementId).ToList();
            var modifiedIds = ActiveElementId.Intersect(collection).ToList();
            var deletedIds = ActiveElementId.Except(collection).ToList();

            if (addedIds.Any())
            {
                var addArgs = new DocumentActiveElementIdChangedEventArgs(document, addedIds, ActiveElementIdOperation.Added);
                DocumentActiveElementIdChanged?.Invoke(sender, addArgs);
            }

            if (modifiedIds.Any())
            {
                var source = modifiedIds;
                var changedArgs = new DocumentActiveElementIdChangedEventArgs(document, source, ActiveElementIdOperation.Modified);
                DocumentActiveElementIdChanged?.Invoke(sender, changedArgs);
            }

            if (deletedIds.Any())
            {
                var deleteArgs = new DocumentActiveElementIdChangedEventArgs(document, deletedIds, ActiveElementIdOperation.Deleted);
                DocumentActiveElementIdChanged?.Invoke(sender, deleteArgs);
            }

            ActiveElementId.Clear();
            ActiveElementId.AddRange(collection);
        }

        /// <summary>
        /// Only events for the service's document count; ids are appended without checking whether
        /// they are already tracked.
        /// </summary>
        private void OnDocumentElementAdded(object sender, DocumentElementChangedEventArgs e)
        {
            if (IsDocumentActive(e))
            {
                var document = e.GetDocument();
                var collection = e.GetElementIds();

                if (collection.Any())
                {
                    UpdateDocumentWhenRollBack = true;
                    var args = new DocumentActiveElementIdChangedEventArgs(document, collection, ActiveElementIdOperation.Added);
                    DocumentActiveElementIdChanged?.Invoke(sender, args);

                    ActiveElementId.AddRange(collection);
                }
            }
        }

        /// <summary>
        /// A non-empty batch is only forwarded and leaves the list untouched. An empty batch comes
        /// from the base class's extra TransactionGroupRolledBack notice, which here triggers a
        /// full diff so the list matches what the rollback restored.
        /// </summary>
        private void OnDocumentElementModified(object sender, DocumentElementChangedEventArgs e)
        {
            if (IsDocumentActive(e))
            {
                var document = e.GetDocument();
                var collection = e.GetElementIds();

                if (collection.Any())
                {
                    UpdateDocumentWhenRollBack = true;

                    var args = new DocumentActiveElementIdChangedEventArgs(document, collection, ActiveElementIdOperation.Modified);
                    DocumentActiveElementIdChanged?.Invoke(sender, args);

                    return;
                }
                if (e.Operation == Autodesk.Revit.DB.Events.UndoOperation.TransactionGroupRolledBack && UpdateDocumentWhenRollBack)
                {
                    UpdateDocumentElementId(sender, document);
                }
            }
        }

        /// <summary>
        /// Deleted ids arrive unfiltered from the base class, so only those already tracked are
        /// reported and removed.
        /// </summary>
        private void OnDocumentElementDeleted(object sender, DocumentElementChangedEventArgs e)
        {
            if (IsDocumentActive(e))
            {
                var document = e.GetDocument();
                var collection = e.GetElementIds();

                var source = ActiveElementId.Intersect(collection).ToList();
                if (source.Any())
                {
                    UpdateDocumentWhenRollBack = true;
                    var args = new DocumentActiveElementIdChangedEventArgs(document, source, ActiveElementIdOperation.Deleted);
                    DocumentActiveElementIdChanged?.Invoke(sender, args);

                    ActiveElementId.RemoveAll(source.Contains);
                }
            }
        }

        /// <summary>
        /// Compares the document from GetDocument with the event's document and returns false when
        /// either fails IsValid, so events from other open documents are ignored.
        /// </summary>
        private bool IsDocumentActive(DocumentElementChangedEventArgs e)
        {
            var document = GetDocument();
            if (!document.IsValid()) return false;
            var documentElementChanged = e.GetDocument();
            if (!documentElementChanged.IsValid()) return false;
            return document.Equals(documentElementChanged);
        }
    }
}
